/*
 * Draws a software cursor in OnGUI while the system cursor is hidden, with texture, size and
 * offset chosen per cursor type. Update copies the public CursorToShow and IsFaded into private
 * fields, then resets the public ones to defaults. A value another script sets is therefore read
 * at the next Update and then overwritten, so it must be set again every frame to persist. OnGUI
 * draws from the copied values. The point cursor is rotated around the mouse relative to the local
 * character's screen position, and its colour comes from fading or the current CharacterGUI
 * colour.
 */
using UnityEngine;

[AddComponentMenu("Miscellaneous/Cursor")]
public class Cursor : BaseScript {

	/// <summary>
	/// The active instance, set on enable and cleared on disable, in step with the system cursor's
	/// visibility.
	/// </summary>
	public static Cursor Current { get; private set; }

	public enum CursorType {
		GUI,
		Point,
		Zoom,
		Head,
		Pull,
		HeadTilt,
		Paint
	}
	
	public CursorType CursorToShow = CursorType.Point;
	/// <summary>
	/// Copy read by OnGUI and the Get helpers, because CursorToShow itself is reset every Update.
	/// </summary>
	private CursorType _cursorToShow;
	
	public bool IsFaded;
	private bool _isFaded;
	
	public bool IsHidden;

	public float FadedAlpha = .5f;

	public Texture GUICursor;
	public Vector2 GUICursorSize = new Vector2(32, 32);
	public Vector2 GUICursorOffset = Vector2.zero;
	
	public Texture PointCursor;
	public Vector2 PointCursorSize = new Vector2(32, 32);
	public Vector2 PointCursorOffset = Vector2.zero;
	
	public Texture ZoomCursor;
	public Vector2 ZoomCursorSize = new Vector2(32, 32);
	public Vector2 ZoomCursorOffset = Vector2.zero;
	
	public Texture HeadCursor;
	public Vector2 HeadCursorSize = new Vector2(32, 32);
	public Vector2 HeadCursorOffset = Vector2.zero;
	
	public Texture HeadTiltCursor;
	public Vector2 HeadTiltCursorSize = new Vector2(32, 32);
	public Vector2 HeadTiltCursorOffset = Vector2.zero;
	
	public Texture PullCursor;
	public Vector2 PullCursorSize = new Vector2(32, 32);
	public Vector2 PullCursorOffset = Vector2.zero;
	
	public Texture PaintCursor;
	public Vector2 PaintCursorSize = new Vector2(32, 32);
	public Vector2 PaintCursorOffset = Vector2.zero;
	
	public void OnEnable() {
		Screen.showCursor = false;
		Current = this;
	}
	
	public void OnDisable() {
		Screen.showCursor = true;
		Current = null;
	}
	
	public void Update() {
		_cursorToShow = CursorToShow;
		_isFaded = IsFaded;
		
		// If the GUI responded to input, the GUI cursor is requested; otherwise the point cursor
		// is the default. The choice takes effect at the next Update.
		if (CharacterGUI.Current != null && CharacterGUI.Current.RespondedToInput) {
			CursorToShow = CursorType.GUI;
		} else {
			CursorToShow = CursorType.Point;
		}
		
		IsFaded = false;
	}
	
	public void OnGUI() {
		// Negative depth draws the cursor above GUI drawn at depth 0 or higher.
		GUI.depth = -1;
		
		if (IsHidden) {
			return;
		}
		
		Texture cursorTexture = GetCursorTexture();
		Vector2 cursorSize = GetCursorSize();
		Vector2 cursorOffset = GetCursorOffset();
		
		Vector3 mousePos = ScreenToGuiPos(Input.mousePosition);
		
		// The rect is centred on the mouse and then shifted by the offset. A 32x32 cursor at
		// (100,50) with zero offset spans (84,34) to (116,66).
		Rect drawRect = new Rect(mousePos.x - cursorSize.x / 2 + cursorOffset.x, mousePos.y - cursorSize.y / 2 + cursorOffset.y, cursorSize.x, cursorSize.y);
		
		if (_cursorToShow == CursorType.Point) {
			CharacterLogic localCharacter = CharacterLogic.LocalCharacter;
			CameraLogic localCamera = CameraLogic.LocalCamera;
			
			if (localCharacter != null && localCamera != null) {
				Vector3 characterScreenPosition = ScreenToGuiPos(localCamera.camera.WorldToScreenPoint(localCharacter.transform.position));
			    Vector2 direction = mousePos - characterScreenPosition;
			    // Atan2 of the character-to-mouse vector in degrees, plus 90. With the mouse
			    // directly right of the character, this is 0 + 90 = 90.
			    float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 90; 
				// The rotation stays in GUI.matrix for the DrawTexture call below.
				GUIUtility.RotateAroundPivot(angle, mousePos);
			}
		}

		if (_isFaded) {
			GUI.color = new Color(1, 1, 1, FadedAlpha);
		} else if (CharacterGUI.Current != null) {
			GUI.color = CharacterGUI.Current.CurrentColor;
		}
		
		GUI.DrawTexture(drawRect, cursorTexture);
	}
	
	private Texture GetCursorTexture() {
		switch (_cursorToShow) {
		case CursorType.GUI:
			return GUICursor;
		case CursorType.Point:
			return PointCursor;
		case CursorType.Zoom:
			return ZoomCursor;
		case CursorType.Head:
			return HeadCursor;
		case CursorType.HeadTilt:
			return HeadTiltCursor;
		case CursorType.Pull:
			return PullCursor;
		case CursorType.Paint:
			return PaintCursor;
		default:
			return null;
		}
	}

	private Vector2 GetCursorSize() {
		switch (_cursorToShow) {
		case CursorType.GUI:
			return GUICursorSize;
		case CursorType.Point:
			return PointCursorSize;
		case CursorType.Zoom:
			return ZoomCursorSize;
		case CursorType.Head:
			return HeadCursorSize;
		case CursorType.HeadTilt:
			return HeadTiltCursorSize;
		case CursorType.Pull:
			return PullCursorSize;
		case CursorType.Paint:
			return PaintCursorSize;
		default:
			return Vector2.zero;
		}
	}
	
	private Vector2 GetCursorOffset() {
		switch (_cursorToShow) {
		case CursorType.GUI:
			return GUICursorOffset;
		case CursorType.Point:
			return PointCursorOffset;
		case CursorType.Zoom:
			return ZoomCursorOffset;
		case CursorType.Head:
			return HeadCursorOffset;
		case CursorType.HeadTilt:
			return HeadTiltCursorOffset;
		case CursorType.Pull:
			return PullCursorOffset;
		case CursorType.Paint:
			return PaintCursorOffset;
		default:
			return Vector2.zero;
		}
	}
}
