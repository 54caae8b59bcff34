/*
 * Keeps a static list of every enabled PerCameraLight, adding in OnEnable and removing in
 * OnDisable. Callers can turn each light off and later return it to its earlier state.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections.ObjectModel;

[AddComponentMenu("World Objects/Per Camera Light")]
[RequireComponent(typeof(Light))]
public class PerCameraLight : BaseScript
{
    private static readonly List<PerCameraLight> _allPerCamLights = new List<PerCameraLight>();
    
    public static ReadOnlyCollection<PerCameraLight> AllPerCameraLights
    {
        get
        {
            // A read-only view of the live list, so it reflects later enables and disables.
            return _allPerCamLights.AsReadOnly();
        }
    }

    public bool EnabledForSand = true;
    public bool EnabledForSnow = true;

    private Light _light;
    private bool _wasEnabled;

    public void Awake()
    {
        _light = GetComponent<Light>();
    }

    public void OnEnable()
    {
        _allPerCamLights.Add(this);
    }

    public void OnDisable()
    {
        _allPerCamLights.Remove(this);
    }

    public void DisableLight()
    {
        if(_light != null)
        {
            // Saves the state for RestoreLight, so a second call before RestoreLight records
            // false. Calling RestoreLight without DisableLight turns the light off, since
            // _wasEnabled starts false.
            _wasEnabled = _light.enabled;
            _light.enabled = false;
        }
    }

    public void RestoreLight()
    {
        if(_light != null)
        {
            _light.enabled = _wasEnabled;
        }
    }
}
