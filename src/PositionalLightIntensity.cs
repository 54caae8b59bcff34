/*
 * Changes the intensity of the listed lights according to how close a character is to this object.
 * Each frame each character's distance becomes an amount between 0 and IntensityToAdd. The amount
 * goes to each LightLogic through AddIntensity, and LightLogic applies it in its LateUpdate.
 */
using UnityEngine;

[AddComponentMenu("World Objects/Positional Light Intensity")]
public class PositionalLightIntensity : BaseScript
{
    public LightLogic[] Lights;
    public float InnerRadius;
    public float OuterRadius;
    public float IntensityToAdd;

    public void Update()
    {
        if(Lights == null || Lights.Length == 0)
        {
            return;
        }

        CharacterLogic sand = CharacterLogic.SandCharacter;
        CharacterLogic snow = CharacterLogic.SnowCharacter;

        float amount = 0f;

        if(sand != null)
        {
            amount = GetIntensityFromPosition(sand.transform.position);
            if(snow != null)
            {
                // With both characters present, a positive IntensityToAdd keeps the larger amount
                // and a negative one the smaller, so the closer character wins either way.
                if(IntensityToAdd > 0)
                {
                    amount = Mathf.Max(amount, GetIntensityFromPosition(snow.transform.position));
                }
                else
                {
                    amount = Mathf.Min(amount, GetIntensityFromPosition(snow.transform.position));
                }
            }
        }
        else if(snow != null)
        {
            amount = GetIntensityFromPosition(snow.transform.position);
        }
        
        foreach(LightLogic light in Lights)
        {
            if(light != null)
            {
                light.AddIntensity(amount);
            }
        }
    }

    public void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "light intensity.png");
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        if(Lights != null)
        {
            foreach(LightLogic light in Lights)
            {
                if(light != null)
                {
                    Gizmos.DrawLine(transform.position, light.transform.position);
                }
            }
        }

        // The gizmo matrix makes the spheres follow this object's scale, matching the local-space
        // distance used below.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = new Color(1.0f, 1.0f, 0.0f, 0.4f);
        Gizmos.DrawSphere(Vector3.zero, InnerRadius);
        Gizmos.color = new Color(1.0f, 1.0f, 0.0f, 0.2f);
        Gizmos.DrawSphere(Vector3.zero, OuterRadius);
    }

    private float GetIntensityFromPosition(Vector3 pos)
    {
        // Distance is measured in local space, so the object's scale stretches both radii.
        pos = transform.InverseTransformPoint(pos);
        float dist = pos.magnitude;
        // The full amount applies inside InnerRadius and none beyond OuterRadius. With inner 2 and
        // outer 6, distance 4 gives 0.5, and distance 1 gives 1.25, which is clamped to 1.
        float fraction = (dist - InnerRadius) / (OuterRadius - InnerRadius);
        fraction = Mathf.Min(1, Mathf.Max(0, 1 - fraction));
        // The fraction is passed to Mathfx.Hermite with 0 and IntensityToAdd as the end values.
        return Mathfx.Hermite(0, IntensityToAdd, fraction);
    }
}
