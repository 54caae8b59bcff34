/*
 * Paints strokes onto a runtime texture on this object's surface and sends them to the other
 * peers. Update casts the mouse ray against this collider and records the hit in static fields
 * that every plane shares. LateUpdate turns that world point into pixel coordinates and sends a
 * point or line RPC, and the RPC handlers draw into the texture and upload it. The first plane hit
 * in a frame wins, because _hasIntersectedMouse blocks later planes until LateUpdate clears it.
 * DoEvent wipes the texture back to BackgroundColor one frame later.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("World Objects/Draw Plane")]
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(NetworkView))]
[RequireComponent(typeof(Renderer))]
public class DrawPlane : EventAction
{
    /// <summary>
    /// Static, so every DrawPlane shares one stroke: the previous and current hit points, both null
    /// while the left button is up. Only _strokePlane, the plane they were last recorded on, paints them.
    /// </summary>
    private static Vector3? _lastWorldPoint;
    private static Vector3? _curWorldPoint;
    private static DrawPlane _strokePlane;
    private static bool _hasIntersectedMouse;
    private Texture2D _tex;

    public int PixelWidth = 512;
    public int PixelHeight = 512;
    public Color BackgroundColor = Color.white;
    public Color SandColor = Color.blue;
    public Color SnowColor = Color.red;

    public int PaintPixel = 1;
    
    public override void Awake()
    {
        base.Awake();

        // The texture size comes from PixelWidth and PixelHeight at Awake, and all later pixel
        // math reads the same fields.
        _tex = new Texture2D(PixelWidth, PixelHeight, TextureFormat.ARGB32, false);
        _tex.filterMode = FilterMode.Trilinear;
        _tex.wrapMode = TextureWrapMode.Clamp;
        Clear();

        // renderer.material gives this renderer its own material instance, and the white color
        // leaves the painted texture untinted.
        renderer.material.mainTexture = _tex;
        renderer.material.color = Color.white;
    }

    public void Update()
    {
        if(Input.GetMouseButton(0) == false)
        {
            _lastWorldPoint = null;
            _curWorldPoint = null;
        }

        Camera cam;
        if(CameraLogic.LocalCamera != null)
        {
            cam = CameraLogic.LocalCamera.camera;
        }
        else
        {
            cam = Camera.main;
        }

        Ray r = cam.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if(collider.Raycast(r, out hit, 1.0e4f))
        {
            Cursor.Current.CursorToShow = Cursor.CursorType.Paint;
            
            // Only the first plane hit while the button is held records a point. Shifting current
            // to last on the same plane forms the segment that LateUpdate draws.
            if(_hasIntersectedMouse == false && Input.GetMouseButton(0))
            {
                _lastWorldPoint = _strokePlane == this ? _curWorldPoint : null;
                _curWorldPoint = hit.point;
                _strokePlane = this;
                _hasIntersectedMouse = true;
            }
        }
    }

    public void LateUpdate()
    {
        if(_curWorldPoint != null && _strokePlane == this)
        {
            // The stroke color depends on which character the local player controls.
            Color color = GameLogic.Current.GetLocalCharacter() == WhichCharacter.Sand ? SandColor : SnowColor;
            //Does not take into account scale (which shouldn't be messed with anyway)
            Vector3 local = transform.InverseTransformPoint(_curWorldPoint.Value);
            // Maps local coordinates from -5 to 5 onto pixels, mirrored. With 512 pixels, local.x
            // 0 gives 512 - 256 - 1 = 255, -5 gives 511, and +5 gives -1, which is off the
            // texture.
            int x = PixelWidth - (int)(((local.x + 5f) / 10f) * PixelWidth) - 1;
            int y = PixelHeight - (int)(((local.z + 5f) / 10f) * PixelHeight) - 1;

            if(_lastWorldPoint != null)
            {
                Vector3 lastLocal = transform.InverseTransformPoint(_lastWorldPoint.Value);
                int x0 = PixelWidth - (int)(((lastLocal.x + 5f) / 10f) * PixelWidth) - 1;
                int y0 = PixelHeight - (int)(((lastLocal.z + 5f) / 10f) * PixelHeight) - 1;
                // The line is sent if either end falls on the texture, and SetPixel clips each
                // pixel, so a segment crossing the edge is drawn in part.
                if(ContainsPixelPoint(x, y) || ContainsPixelPoint(x0, y0))
                {
                    // RPCMode.Others sends only to the other peers, so this call leaves the local
                    // texture unchanged.
                    networkView.RPC("DrawLineRPC", RPCMode.Others, x0, y0, x, y, color.r, color.g, color.b, color.a);
                }
            }
            else 
            {
                if(ContainsPixelPoint(x, y))
                {
                    networkView.RPC("DrawPointRPC", RPCMode.Others, x, y, color.r, color.g, color.b, color.a);
                }
            }
            
            Cursor.Current.CursorToShow = Cursor.CursorType.Paint;
        }

        // Reset here so that next frame's Update can record a point again.
        _hasIntersectedMouse = false;
    }

    public override void DoEvent()
    {
        // Clears only the local texture, one frame after the event.
        StartCoroutine(ClearCoroutine());
    }

    public void Clear()
    {
        for(int y = 0; y < PixelHeight; y++)
        {
            for(int x = 0; x < PixelWidth; x++)
            {
                _tex.SetPixel(x, y, BackgroundColor);
            }
        }
        // One Apply after the loop uploads the whole texture at once.
        _tex.Apply();
    }
    private static void Swap<T>(ref T a, ref T b)
    {
        T t = a;
        a = b;
        b = t;
    }

    private bool ContainsPixelPoint(int x, int y)
    {
        return x >= 0 && x < PixelWidth && y >= 0 && y < PixelHeight;
    }

    private int GetXEdge(int x)
    {
        return Mathf.Min(PixelWidth - x, x);
    }

    private int GetYEdge(int y)
    {
        return Mathf.Min(PixelHeight - y, y);
    }

    /// <summary>
    /// With PaintPixel above 1, paints a PaintPixel square whose lower-left corner is (x, y), cut
    /// off at the right and top edges: PaintPixel 4 at x 510 of 512 gives width 2. GetPixels only
    /// sizes the array, and every entry is overwritten.
    /// </summary>
    private void SetPixel(int x, int y, Color color)
    {
        if(ContainsPixelPoint(x, y))
        {
            if(PaintPixel == 1)
            {
                _tex.SetPixel(x, y, color);
            }
            else
            {
                int width = PaintPixel;
                if(x + width > PixelWidth)
                {
                    width = PixelWidth - x;
                }

                int height = PaintPixel;
                if(y + height > PixelHeight)
                {
                    height = PixelHeight- y;
                }

                Color[] colors = _tex.GetPixels(x, y, width, height);
                for(int i = 0; i < colors.Length; i++)
                {
                    colors[i] = color;
                }
                _tex.SetPixels(x, y, width, height, colors);
            }
        }
    }

    private IEnumerator ClearCoroutine()
    {
        yield return 0;
        Clear();
    }

    [RPC]
    private void DrawPointRPC(int x, int y, float r, float g, float b, float a)
    {
        SetPixel(x, y, new Color(r, g, b, a));
        // Apply uploads the change; until then the texture on screen stays as it was.
        _tex.Apply();
    }

    [RPC]
    private void DrawLineRPC(int x0, int y0, int x1, int y1, float r, float g, float b, float a)
    {
        // Bresenham line. Steep lines swap axes so that x always advances, and the ends are
        // swapped so that x runs upward; error tracks when y must step. From (0,0) to (4,2):
        // deltaX 4, deltaY 2, error 2, and the pixels set are (0,0), (1,0), (2,1), (3,1). The loop
        // stops before x1, so the last pixel is not set and a zero-length line sets none.
        Color color = new Color(r, g, b, a);

        bool steep = Mathf.Abs(y1 - y0) > Mathf.Abs(x1 - x0);
        if(steep)
        {
            Swap(ref x0, ref y0);
            Swap(ref x1, ref y1);
        }

        if(x0 > x1)
        {
            Swap(ref x0, ref x1);
            Swap(ref y0, ref y1);
        }

        int deltaX = x1 - x0;
        int deltaY = Mathf.Abs(y1 - y0);
        int error = deltaX / 2;
        int y = y0;

        int yStep = y0 < y1 ? 1 : -1;

        for(int x = x0; x < x1; x++)
        {
            if(steep)
            {
                // In steep mode the axes were swapped, so they are swapped back when plotting.
                SetPixel(y, x, color);
            }
            else
            {
                SetPixel(x, y, color);
            }

            error -= deltaY;
            if(error < 0)
            {
                y += yStep;
                error += deltaX;
            }
        }

        _tex.Apply();
    }
}
