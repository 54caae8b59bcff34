// Stand-in for the engine's rendering types (UnityEngine). There is no renderer: cameras project
// for real, materials and textures keep what is set on them, and the per-frame render pass sends
// the camera messages. GL and Graphics calls are accepted and do nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Camera projects points through its transform, fieldOfView and the aspect of its pixel rect
	/// on Screen. RenderPass calls the camera scripts in depth order, and Material, Texture2D and
	/// QualitySettings hold the values set on them.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public float depth { get; set; }
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;

		public static Camera main { get { return Engine.LiveObjects().OfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }
		public static Camera[] allCameras { get { return Engine.LiveObjects().OfType<Camera>().Where(c => c.enabled).ToArray(); } }

		public Rect pixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
		float Aspect { get { Rect p = pixelRect; return p.height == 0 ? 1 : p.width / p.height; } }
		float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }

		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 q = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = q.z == 0 ? 1e-6f : q.z;
			return new Vector3(0.5f + q.x / (2 * z * TanHalf * Aspect), 0.5f + q.y / (2 * z * TanHalf), q.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) {
			Vector3 q = new Vector3((v.x - 0.5f) * 2 * v.z * TanHalf * Aspect, (v.y - 0.5f) * 2 * v.z * TanHalf, v.z);
			return transform.position + transform.rotation * q;
		}
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 v = WorldToViewportPoint(position); Rect p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Rect p = pixelRect;
			return ViewportToWorldPoint(new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z));
		}
		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(near, near - transform.position);
		}

		internal static void ResetState() { EngineHost.Gizmos.Clear(); QualitySettings._level = 3; }

		// Each enabled camera in depth order: OnPreRender, OnRenderImage on its enabled image effects, OnPostRender.
		internal static void RenderPass() {
			foreach (Camera cam in allCameras.OrderBy(c => c.depth)) {
				if (!cam.enabled || cam._destroyed) continue;
				Behaviour[] scripts = cam._gameObject._components.OfType<MonoBehaviour>().ToArray();
				foreach (Behaviour b in scripts) if (b.enabled) Engine.Call(b, "OnPreRender");
				RenderTexture src = new RenderTexture(), dst = new RenderTexture();
				foreach (Behaviour b in scripts) if (b.enabled) Engine.Call(b, "OnRenderImage", src, dst);
				foreach (Behaviour b in scripts) if (b.enabled) Engine.Call(b, "OnPostRender");
			}
		}
	}

	public enum RenderingPath { UsePlayerSettings = -1, Forward = 1, DeferredLighting = 2 }

	public class Renderer : Component
	{
		public bool enabled = true;
		[NonSerialized] Material _instance;
		Material _shared;
		public Material sharedMaterial { get { return _shared; } set { _shared = value; _instance = null; } }
		// A per-renderer copy, made on first use, named "<name> (Instance)".
		public Material material {
			get {
				if (_instance == null && _shared != null) { _instance = new Material(_shared); _instance.name = _shared.name + " (Instance)"; }
				return _instance;
			}
			set { _shared = value; _instance = null; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class Material : Object
	{
		internal Dictionary<string, object> _props = new Dictionary<string, object>();
		public Material(string name) { _name = name; _props["_Color"] = Color.white; }
		public Material(Material source) { _name = source.name; _props = new Dictionary<string, object>(source._props); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get<Vector2>("_MainTex_Offset"); } set { _props["_MainTex_Offset"] = value; } }
		T Get<T>(string key) { object v; return _props.TryGetValue(key, out v) && v is T ? (T)v : default(T); }
		public void SetColor(string propertyName, Color color) { _props[propertyName] = color; }
		public Color GetColor(string propertyName) { return Get<Color>(propertyName); }
		public void SetFloat(string propertyName, float value) { _props[propertyName] = value; }
		public float GetFloat(string propertyName) { return Get<float>(propertyName); }
		public void SetTexture(string propertyName, Texture texture) { _props[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName); }
		public void SetVector(string propertyName, Vector4 vector) { _props[propertyName] = vector; }
		/// <summary>
		/// Does nothing here, where Unity's SetPass activates the given pass for drawing.
		/// </summary>
		public void SetPass(int pass) { }
	}

	public class Texture : Object
	{
		public Texture() { }
		public Texture(string name) { _name = name; }
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		Color[] _pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			base.width = width; base.height = height;
			_pixels = new Color[width * height];
		}
		public void SetPixel(int x, int y, Color color) {
			if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color;
		}
		/// <summary>
		/// Out-of-range coordinates are always clamped here, whatever wrapMode is, where Unity
		/// clamps or repeats them by the wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) {
			x = Math.Max(0, Math.Min(width - 1, x)); y = Math.Max(0, Math.Min(height - 1, y));
			return _pixels[y * width + x];
		}
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
			return block;
		}
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
			for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}
		public void Apply() { }
	}

	public sealed class RenderTexture : Texture { }

	public sealed class MovieTexture : Texture
	{
		public bool isPlaying { get; private set; }
		public bool loop { get; set; }
		/// <summary>
		/// Playback never ends here, so isPlaying stays true and loop has no effect, unlike Unity,
		/// whose movie stops at its end unless it loops.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	public enum FilterMode { Trilinear = 2 }
	public enum TextureWrapMode { Clamp = 1 }
	public enum TextureFormat { ARGB32 = 5 }

	public sealed class Light : Behaviour
	{
		public float intensity { get; set; } = 1;
		public LightShadows shadows { get; set; }
	}

	public enum LightShadows { None = 0, Soft = 2 }

	public sealed class GL
	{
		public const int QUADS = 7;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
		public static void TexCoord2(float x, float y) { }
		public static void LoadOrtho() { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
	}

	public sealed class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public sealed class QualitySettings
	{
		internal static int _level = 3;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return _level; }
		public static void SetQualityLevel(int index) { _level = Math.Max(0, Math.Min(names.Length - 1, index)); }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		static void Add(string kind, Vector3 a, Vector3 b) { EngineHost.Gizmos.Add(kind + " " + matrix.MultiplyPoint(a) + " " + b + " " + color); }
		public static void DrawLine(Vector3 from, Vector3 to) { Add("line", from, matrix.MultiplyPoint(to)); }
		public static void DrawRay(Vector3 from, Vector3 direction) { Add("ray", from, direction); }
		public static void DrawSphere(Vector3 center, float radius) { Add("sphere", center, new Vector3(radius, radius, radius)); }
		public static void DrawCube(Vector3 center, Vector3 size) { Add("cube", center, size); }
		public static void DrawWireCube(Vector3 center, Vector3 size) { Add("wirecube", center, size); }
		public static void DrawIcon(Vector3 center, string name) { Add("icon:" + name, center, Vector3.zero); }
	}
}

namespace UnityEngine
{
	public static partial class EngineHost
	{
		/// Gizmo shapes drawn since the last clear, one line each.
		public static List<string> Gizmos = new List<string>();
	}
}
