/*
 * Title screen. On start it launches a version check in non-debug builds, fades in the title
 * element, and sends a game-loaded analytics event under a new random ID. OnGUI draws the
 * background and every ScreenElement, and a left click or P loads the matchmaking or network menu
 * scene. The version check downloads a text file and, when its first line differs from this
 * build's version, passes both lines to VersionUpdateScreen and loads that scene.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Gui/Splash Screen")]
public class SplashScreen : BaseGUI
{
	public ScreenElement TitleElement;
	public ScreenElement Way;
	public ScreenElement Mouse;
	public Texture Background;

	public void Start() {

        if(!Debug.isDebugBuild) {
		    StartCoroutine(VersionCheck());
		}
		
		
		if (TitleElement != null) {
			// Start the fadein
			TitleElement.StartFadeIn();
		}
		
		// fire analytics
		Mixpanel.DistinctID = Guid.NewGuid().ToString();
		Mixpanel.SendEvent("game_loaded");
	}

	public void OnGUI() {
		// Draw Background
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Background);
		
		// Draw elements
		ScreenElement[] elements = (ScreenElement[])FindObjectsOfType(typeof(ScreenElement));
		foreach(ScreenElement element in elements) {
			// ScreenElement has no OnGUI of its own, so it is drawn only through this call.
			element.DoGUI();
		}
		
		if (Input.GetMouseButtonDown(0)) {
            Application.LoadLevel("Automatch Screen");
        } else if (Input.GetKeyDown(KeyCode.P)) {
            Application.LoadLevel("Network Menu");
        }
	}
	
	public void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			
			bool isOnline = Network.isServer || Network.isClient;
			if(isOnline) {
				Network.Disconnect();
			}
			
			Application.Quit();
		}
	}
	
	static IEnumerator VersionCheck() {

        // Holding Shift at startup skips the check.
        if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
		    yield break;
		}

		const int CiLinesInWayFile = 2;

	    const int CiIndexOfServerVersion = 0;
	    const int CiIndexOfDownloadInfo = 1;

		WWW www = new WWW("http://www.studio.example/wayversion.txt");
	    yield return www;
		
	    if(www.error==null) {
	        string[] lines =www.text.Split('\n');

	        if(lines.Length < CiLinesInWayFile) {
	            Debug.LogWarning(string.Format("Expected at least {0} lines in way version file but received only {1}.",
	                                               CiLinesInWayFile,
	                                               lines.Length));
	            yield break;
	        }

			string serverVersion = lines[CiIndexOfServerVersion];
			string downloadLink = lines[CiIndexOfDownloadInfo];

            if (serverVersion != "1.3") {
				VersionUpdateScreen.ServerVersion = serverVersion;
                VersionUpdateScreen.DownloadLink = downloadLink;
                Application.LoadLevel("Version Update Screen");
            }
            else {
                Debug.Log("Version check passed.");
            }
	    } else {
		    // A failed request only logs a warning, and the splash screen carries on.
		    Debug.LogWarning("Failed fetching Way version number from URL " + www.url + ": " + www.error);
	    }
	}
}
