/*
 * Circle geometry for Puppeteer's two-joint arm reach.
 */
using UnityEngine;

public partial class Puppeteer
{
	// The two points where circle 0 (centre x0,y0, radius r0) and circle 1 meet; false when they
	// don't (too far apart, one inside the other, or the same centre).
	public static bool GetCircleIntersections(float x0, float y0, float r0, float x1, float y1, float r1, out Vector2 ret0, out Vector2 ret1)
	{
		ret0 = Vector2.zero;
		ret1 = Vector2.zero;

		float dx = x1 - x0;
		float dy = y1 - y0;
		float d = Mathf.Sqrt(dx * dx + dy * dy);
		if (d == 0 || d > r0 + r1 || d < Mathf.Abs(r0 - r1))
		{
			return false;
		}

		float a = (r0 * r0 - r1 * r1 + d * d) / (2 * d);
		float h = Mathf.Sqrt(Mathf.Max(0, r0 * r0 - a * a));
		float mx = x0 + a * dx / d;
		float my = y0 + a * dy / d;

		ret0 = new Vector2(mx + h * dy / d, my - h * dx / d);
		ret1 = new Vector2(mx - h * dy / d, my + h * dx / d);
		return true;
	}
}
