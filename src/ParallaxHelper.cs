/*
 * Each frame, even in the editor, scales the target uniformly by ParallaxSpeed and sets its z
 * between the camera depth and the zero plane.
 */
using UnityEngine;

[AddComponentMenu("Miscellaneous/Parallax Helper")]
[ExecuteInEditMode]
public class ParallaxHelper : BaseScript
{
    public const float Z_PLANE = 0f;
    public const float CAM_DIST = -45f;

    public Transform ObjectToAdjust;
    public float ParallaxSpeed = 1f;

    public void Update()
    {
        if (ObjectToAdjust != null)
        {
            Vector3 localScale = new Vector3(ParallaxSpeed, ParallaxSpeed, ParallaxSpeed);
            Vector3 position = ObjectToAdjust.position;
            // Speed 1 gives z 0, speed 0.5 gives -22.5, and speed 0 gives the camera depth of -45.
            position.z = CAM_DIST + (Z_PLANE - CAM_DIST) * ParallaxSpeed;

            if (ObjectToAdjust.localScale != localScale)
                ObjectToAdjust.localScale = localScale;
            if (ObjectToAdjust.position != position)
                ObjectToAdjust.position = position;
        }
    }
}
