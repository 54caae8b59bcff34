/*
 * A timed GUI image. Update advances a frame animation and a fade state machine, and DoGUI, which
 * another script calls, draws the current frame at the current alpha. A finished fade-in is
 * followed by a hold of NextPause seconds if NextScreens has entries. The element then fades out
 * and, at zero alpha, starts each next screen fading in, which chains elements into a sequence.
 */
using UnityEngine;

public class ScreenElement : BaseGUI {
	public Rect TextureRect;

	public Texture[] TexFrames;
	public bool IsPlaying = false;
	public float FadeTime;

	public ScreenElement[] NextScreens;
	public float NextPause = 0.0f;	//inTerval between screens 
	public float InitAlpha = 0.0f;

	public int CurrentFrame = 0;
	public float PausePeriod = 0.20f;	//how many second should we spend on each frame
	public bool IsLoop = true;

	
	float _curAlpha;
	bool _fadingIn = false;
	bool _fadingOut = false;
	bool _InHold = false;
	float _pauseCounter = 0;
	float _playCounter = 0;

	Texture _currentTex;

	public void Start() {
		_curAlpha = InitAlpha;
	}


	void Update()
	{
		checkUpdateValidTexture();
		updateAlpha();


		if(IsPlaying) {
			_playCounter += Time.deltaTime;
			// The animation advances one frame every PausePeriod seconds; past the end it wraps if
			// looping and otherwise stays on the last frame.
			if(_playCounter > PausePeriod) {
				_playCounter = 0.0f;
				CurrentFrame++;
				if(CurrentFrame>=TexFrames.Length) {
					if (IsLoop) {
						CurrentFrame = 0;
					}
					else {
						CurrentFrame = TexFrames.Length -1;
					}
				}
					
			}
		}
	}
	// MUST BE CALLED EXPLICITLY BY SPLASH SCREEN
	public void DoGUI()
	{
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, _curAlpha);
		GUI.DrawTexture(BaseGUI.Scale(TextureRect), _currentTex, ScaleMode.StretchToFill, true, 0.5f);
	}

	void checkUpdateValidTexture() {
		if(TexFrames!=null && TexFrames.Length>0) {
			if (CurrentFrame>=0 && CurrentFrame<TexFrames.Length) {
				_currentTex = TexFrames[CurrentFrame];
			}

		}
	}

	public void StartFadeIn()
	{
		_fadingIn = true;
	}

	public void StartFadeOut()
	{
		_fadingOut = true;
	} 

	void updateAlpha()
	{
		if(_fadingIn) {
			// Alpha rises by deltaTime/FadeTime, so with FadeTime 2 it goes from 0 to full in
			// about 2 seconds.
			_curAlpha += Time.deltaTime/FadeTime;
			if(_curAlpha >1.0f) {
				_curAlpha = 1.0f;
				_fadingIn = false;
				if(NextScreens.Length>0) {
					_InHold = true;
					_pauseCounter= 0f;
				}
			}
		}
		else if(_fadingOut) {
			_curAlpha -= Time.deltaTime/FadeTime;
			if(_curAlpha<0.0f) {
				_curAlpha = 0.0f;
				_fadingOut = false;
				if(NextScreens.Length >0) {
					foreach(ScreenElement elem in NextScreens) {
						elem.StartFadeIn();
					}
				}
			}
		}
		else if (_InHold) {
			_pauseCounter += Time.deltaTime;
			if(_pauseCounter > NextPause) {
				_InHold = false;
				_fadingOut = true;
			}
		}
	}
}
