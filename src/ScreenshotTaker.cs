/*
 * Takes a timestamped PNG into a subfolder of the user's Pictures folder and follows it with a
 * camera flash. DoEvent enforces a cooldown, captures the screen, hides the cursor and starts a
 * coroutine. One frame later, that coroutine shows the save path, plays the audio and stamps the
 * shot time. LateUpdate drives the light from LightFalloff, evaluated at the seconds since that
 * stamp.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Class that helps flash the light on/off and then take a screenshot.
/// </summary>
[AddComponentMenu("Miscellaneous/Screenshot Taker")]
public class ScreenshotTaker : EventAction
{
    public Light CameraFlashLight;
    public AnimationCurve LightFalloff;
    private float _baseLightIntensity;

    public float TimeBetweenScreenshots = 5f;
    private string _text = string.Empty;
    /// <summary>
    /// Starting far in the past lets the first event pass the cooldown and evaluates the flash
    /// curve well past its start.
    /// </summary>
    private float _lastScreenshotTime = -1000;

    public override void Awake()
    {
        base.Awake();

        _baseLightIntensity = CameraFlashLight.intensity;
        // The configured intensity is the flash peak, and the light stays dark until a shot.
        CameraFlashLight.intensity = 0f;
    }

    public void LateUpdate()
    {
        UpdateLight();
    }

    public void OnGUI()
    {
        // Draw text near the bottom of the screen because it's there where the
        // screen shots will take place
        GUI.depth = 1; // put on top
        Rect labelRect = new Rect(0f, Screen.height - 20, Screen.width, 20);
        GUI.Label(labelRect, _text);
    }

    /// <summary>
    /// With TimeBetweenScreenshots 5 and a shot stamped at 10, events before time 15 return early.
    /// </summary>
    public override void DoEvent()
    {
        // If we have done a screenshot recently, ignore this
        if (Time.time - TimeBetweenScreenshots < _lastScreenshotTime)
            return;

        string filename = "Screenshot_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png";

        // Put it in My Pictures directory, in our own subdir
        string path;
        path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
        path = System.IO.Path.Combine(path, "WAY Screenshots");
        if (!System.IO.Directory.Exists(path))
            System.IO.Directory.CreateDirectory(path);

        // Finish path with filename
        string combined = System.IO.Path.Combine(path, filename);
        Application.CaptureScreenshot(combined);

        // Clear out text
        _text = string.Empty;

        // Hide cursor
        Cursor.Current.IsHidden = true;

        // Determine the saved message and set it up
        string saveMessage = "Screenshot saved to " + combined;
        print(saveMessage);

        // Begin the screenshot code
        StartCoroutine(DoFlashCoroutine(saveMessage));
    }

    private void UpdateLight()
    {
        // Intensity is the curve value times the base intensity, clamped below at 0.
        float timeSinceScreenshot = Time.time - _lastScreenshotTime;

        // We can control the intensity based on our preference :)
        CameraFlashLight.intensity = Math.Max(
            LightFalloff.Evaluate(timeSinceScreenshot) * _baseLightIntensity, 0f);
    }

    private IEnumerator DoFlashCoroutine(string text)
    {
        // Don't want to do during the frame update
        yield return 0;

        // Set the text and show cursor for the save message
        _text = text;
        Cursor.Current.IsHidden = false;

        // Play sound since it's flashing...
        audio.Play();

        // Stamping here restarts the falloff from time 0 and starts the cooldown window.
        _lastScreenshotTime = Time.time;
        UpdateLight();
    }
}
