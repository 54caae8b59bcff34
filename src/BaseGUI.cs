/*
 * Scales GUI coordinates laid out for an 800x600 reference screen to the current screen size, one
 * factor per axis; for example, on a 1600x900 screen XFactor is 2 and YFactor is 1.5, so a
 * reference x of 100 becomes 200.
 */
using UnityEngine;


public class BaseGUI: BaseScript
{
	public const float NormalWidth  = 800;
	public const float NormalHeight = 600;

	static public float XFactor {
		get {
			return Screen.width / NormalWidth;
			}
		}

	static public float YFactor {
		get {
			return Screen.height / NormalHeight;
			}
		}

	static public float ScaleX ( float x ) {
		return x * XFactor;
		}

	static public float ScaleY ( float y ) {
		return y * YFactor;
		}

	static public Vector2 Scale ( Vector2 v ) {
		return new Vector2( ScaleX( v.x ), ScaleY( v.y ) );
		}

	static public Rect Scale ( Rect r ) {
		return new Rect( ScaleX( r.x ), ScaleY( r.y ), ScaleX( r.width ), ScaleY( r.height ) );
		}
	}
