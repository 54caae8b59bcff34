/*
 * Shown when the version check finds a different server version. A centred box shows
 * MessageTextFormat with the server version as {0}, a download button that opens DownloadLink and
 * quits, and a quit button; Escape also quits.
 */
using System;
using UnityEngine;

[AddComponentMenu("Gui/Version Update Screen")]
public class VersionUpdateScreen : BaseGUI {

	public Texture Background;

    public string MessageTextFormat;
    public string DownloadButtonText;

    public string QuitButtonText;
	
	public float LayoutWidth = 200f;
	public float LayoutHeight = 200f;
	
	/// <summary>
	/// Static so SplashScreen can set these before loading this scene.
	/// </summary>
	public static string ServerVersion = "1.0"; // Just a default
    public static string DownloadLink = "http://www.studio.example";

    public void OnGUI() {
        // Draw background
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Background);
		
		// Draw layout
		Rect layoutRect = new Rect((Screen.width - LayoutWidth) / 2, (Screen.height - LayoutHeight) / 2, LayoutWidth, LayoutHeight);
		
        GUILayout.BeginArea(layoutRect, string.Empty, "Box");

		GUILayout.Label(string.Format(MessageTextFormat, ServerVersion));
		
		if (GUILayout.Button(DownloadButtonText)) {
            Application.OpenURL(DownloadLink);
            Application.Quit();
		}

		if (GUILayout.Button(QuitButtonText)) {
			Application.Quit();	
		}
		
		GUILayout.EndArea();
	}
	
	public void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}
}
