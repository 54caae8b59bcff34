/*
 * Adds one intensity change per frame on top of the light's starting intensity. AddIntensity keeps
 * the strongest value offered, and LateUpdate applies it and then resets it to zero.
 */
using UnityEngine;

[AddComponentMenu("World Objects/Light Logic")]
[RequireComponent(typeof(Light))]
public class LightLogic : BaseScript 
{
    private float _initIntensity;
    private float _curIntensityModifier;

    public void Start()
    {
        _initIntensity = light.intensity;
    }

    public void LateUpdate()
    {
        light.intensity = _initIntensity + _curIntensityModifier;
        _curIntensityModifier = 0;
    }

    public void AddIntensity(float intensity)
    {
        // Positive values keep the largest and negative values the smallest: after 0.5 and 1.2 the
        // modifier is 1.2.
        if(intensity > 0)
        {
            _curIntensityModifier = Mathf.Max(intensity, _curIntensityModifier);
        }
        else if(intensity < 0)
        {
            _curIntensityModifier = Mathf.Min(intensity, _curIntensityModifier);
        }
    }
}
