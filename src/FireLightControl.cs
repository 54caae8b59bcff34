/*
 * Flickers the light while it is on. Every LightChangePeriod seconds the intensity moves by a
 * random amount within plus or minus IntensityRand and is clamped to IntensityMin through
 * IntensityMax. StartFire and StopFire switch the light on and off.
 */
using System;
using UnityEngine;

public class FireLightControl : BaseScript {
    //the time before the light will change the intensity
    public float LightChangePeriod = 0.05f;
    public float IntensityMin = 2.5f;
    public float IntensityMax = 5.0f;
    public float IntensityRand = 0.2f;

    private float _counter;

    void Update () {
	    //if fire light works
        if(light.enabled)
        {
            _counter += Time.deltaTime;
            if(_counter > LightChangePeriod)
            {
                reasignLightIntensity();
                // Resetting to 0 drops any time that ran past the period.
                _counter = 0;
            }
        }
	}

    void reasignLightIntensity()
    {
        float intensity = UnityEngine.Random.Range(-IntensityRand, IntensityRand);
        light.intensity = light.intensity + intensity;

        // For example, 4.9 plus 0.15 gives 5.05, which is clamped to 5.0.
        if(light.intensity > IntensityMax)
        {
            light.intensity = IntensityMax;
        }

        if(light.intensity < IntensityMin)
        {
            light.intensity = IntensityMin;
        }
    }
    
    //When fire lighted
    public void StartFire()
    {
        light.enabled = true;
    }
    //When fire goes off
    public void StopFire()
    {
        light.enabled = false;
    }
}
