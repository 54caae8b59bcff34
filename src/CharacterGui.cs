/*
 * Shows and handles the in-play emotion and zoom buttons for the local character, using the Snow
 * button set when the local character is Snow and the Sand set otherwise. Update handles hotkeys
 * each frame, and OnGUI draws the buttons, a divider at the edge of the camera viewport, and a
 * tint taken from the fade effect and the puppeteer state. Each emotion button returns to Neutral
 * when its emotion is already active. Hotkeys are left to Update, so a press toggles once. Mouse hover
 * over any button is gathered in _responded during OnGUI and published as RespondedToInput at the
 * start of the next Update.
 */
using System;
using UnityEngine;

[AddComponentMenu("Gui/Character GUI")]
public class CharacterGUI: BaseGUI
{
    /// <summary>
    /// Layout and look of one button in 800x600 reference units. The alignment picks the anchor
    /// edge inside the local camera's viewport, the offsets shift the button from that edge, and
    /// the Selected variants are used while the button's state is active.
    /// </summary>
    [Serializable]
    public class ButtonInfo
    {
        public string Text = string.Empty;
        public string SelectedText = string.Empty;
        public GUIStyle Style;
        public GUIStyle SelectedStyle;
        public float Width = 48;
        public float Height = 48;
        public HAlignment HorizontalAlignment;
        public VAlignment VerticalAlignment;
        public float XOffset;
        public float YOffset;
        public KeyCode[] Hotkeys;
    }

    /// <summary>
    /// One set of the four buttons; the local character decides which set both Update and OnGUI
    /// use.
    /// </summary>
    [Serializable]
    public class Buttons
    {
        public ButtonInfo Happy;
        public ButtonInfo Confused;
        public ButtonInfo Sad;
        public ButtonInfo Zoom;
    }

    /// <summary>
    /// A texture drawn across the whole width at the viewport edge. It is centred on that edge by
    /// half its Height, and Offset is then added, all in reference units.
    /// </summary>
    [Serializable]
    public class DividerInfo
    {
        public Texture Texture;
        public float Height = 5;
        public float Offset;
    }

    /// <summary>
    /// Set during OnGUI while the mouse is over a button, then copied into RespondedToInput and
    /// cleared at the start of Update.
    /// </summary>
    private bool _responded;

    public Buttons SandButtons;
    public Buttons SnowButtons;

    /// <summary>
    /// The plain dividers are used when SplitFactor is 1 and the Unsplit ones when it is 0.
    /// </summary>
    public DividerInfo SandDivider;
    public DividerInfo SnowDivider;
    public DividerInfo SandDividerUnsplit;
    public DividerInfo SnowDividerUnsplit;

    /// <summary>
    /// Extra vertical offset passed to every button only while SplitFactor is 0, picked by the
    /// tracked character.
    /// </summary>
    public float UnsplitSnowButtonOffset;
    public float UnsplitSandButtonOffset;

    /// <summary>
    /// Multiplies CurrentAlpha while the puppeteer controls the character, so 1 × 0.25 draws the
    /// buttons at quarter opacity.
    /// </summary>
    public float FadedAlpha = 0.25f;
    public float CurrentAlpha = 1f;
    /// <summary>
    /// The last tint OnGUI applied, left for other code to read.
    /// </summary>
    [NonSerialized]
    public Color CurrentColor;

    /// <summary>
    /// True if the mouse was over a button during the previous frame's GUI passes.
    /// </summary>
    public bool RespondedToInput
    {
        get;
        private set;
    }

    /// <summary>
    /// Holds the most recently enabled instance; disabling any instance sets it to null.
    /// </summary>
    public static CharacterGUI Current
    {
        get;
        private set;
    }

    public void OnEnable()
    {
        Current = this;
    }

    public void OnDisable()
    {
        Current = null;
    }

    public void Update()
    {
        // Publish first, then reset, so this frame's OnGUI passes gather hover from scratch,
        // because Unity runs Update before OnGUI in each frame.
        RespondedToInput = _responded;
        _responded = false;
        
        CharacterLogic Character = CharacterLogic.LocalCharacter;
        CameraLogic Camera = CameraLogic.LocalCamera;
        if(Camera != null && Character != null)
        {
            Buttons Buttons = GameLogic.Current.GetLocalCharacter() == WhichCharacter.Snow? SnowButtons : SandButtons;
            // Emotion hotkeys do nothing while the camera disables the emotion buttons or the
            // character has no Emotioneer.
            if(!Camera.IsEmotionButtonsDisabled && Character.Emotioneer != null)
            {
                if(WasKeyPressed(Buttons.Happy.Hotkeys))
                {
                    // Pressing the key of the active emotion returns to Neutral; pressing the key
                    // of another emotion switches straight to that emotion.
                    if(Character.Emotioneer.EmotionState == EmotionState.Happy)
                    {
                        Character.Emotioneer.SetEmotionState(EmotionState.Neutral);
                    }
                    else
                    {
                        Character.Emotioneer.SetEmotionState(EmotionState.Happy);
                    }
                }
                if(WasKeyPressed(Buttons.Confused.Hotkeys))
                {
                    if(Character.Emotioneer.EmotionState == EmotionState.Confused)
                    {
                        Character.Emotioneer.SetEmotionState(EmotionState.Neutral);
                    }
                    else
                    {
                        Character.Emotioneer.SetEmotionState(EmotionState.Confused);
                    }
                }
                if(WasKeyPressed(Buttons.Sad.Hotkeys))
                {
                    if(Character.Emotioneer.EmotionState == EmotionState.Sad)
                    {
                        Character.Emotioneer.SetEmotionState(EmotionState.Neutral);
                    }
                    else
                    {
                        Character.Emotioneer.SetEmotionState(EmotionState.Sad);
                    }
                }
            }
            if(!Camera.IsZoomDisabled && WasKeyPressed(Buttons.Zoom.Hotkeys))
            {
                Camera.SetZoom(!Camera.IsZoomed);
            }
        }
    }

    public void OnGUI()
    {
        // Lower depth draws on top, so GameMenu at depth 1 covers these buttons.
        GUI.depth = 2;
        // Nothing is drawn or clickable while the pause menu is open.
        if(GameMenu.Current.ShowMenu)
        {
            return;
        }
        
        CharacterLogic Character = CharacterLogic.LocalCharacter;
        CameraLogic Camera       = CameraLogic.LocalCamera;
        ScreenRectAction SRA     = Camera != null ? Camera.GetComponent<ScreenRectAction>() : null;
        if(Camera != null && Character != null && SRA != null)
        {
            // The buttons appear only when SplitFactor is exactly 0 or 1, so any value in between
            // hides them.
            if(SRA.SplitFactor == 0 || SRA.SplitFactor == 1)
            {
                Color OriginalColor = GUI.color;

                float Alpha = CurrentAlpha;
                if(Character.Puppeteer != null && Character.Puppeteer.IsControlling)
                {
                    Alpha *= FadedAlpha;
                }

                CCFadeEffect Effect = Camera.GetComponent<CCFadeEffect>();
                float MaxColor = 1;
                // A fade effect darkens the colour toward black; for example, CurAlpha 0.4 gives
                // grey 0.6, and CurAlpha 1 gives black.
                if(Effect != null)
                {
                    MaxColor *= 1f - Effect.CurAlpha;
                }
                GUI.color = new Color(MaxColor, MaxColor, MaxColor, Alpha);
                CurrentColor = GUI.color;
                // Sand tracking uses the Sand dividers and Snow tracking the Snow ones.
                // SplitFactor 1 picks the split variant, and any other value picks the unsplit
                // one.
                DividerInfo Divider = Camera.WhichCharacterToTrack == WhichCharacter.Sand ?
                                      SRA.SplitFactor == 1 ? SandDivider : SandDividerUnsplit :
                                      SRA.SplitFactor == 1 ? SnowDivider : SnowDividerUnsplit;
                // Camera rect y runs up from the bottom in the range 0 to 1 while GUI y runs down,
                // so the edge is flipped as 600 − edge × 600. Sand uses the viewport's bottom edge
                // and Snow its top edge. For example, yMin 0.5 gives 300, and a divider Height of
                // 5 moves it to 297.5 before scaling.
                Rect DividerRect    = Camera.WhichCharacterToTrack == WhichCharacter.Sand ?
                                      Scale( new Rect( 0, NormalHeight - Camera.camera.rect.yMin * NormalHeight - Divider.Height / 2 + Divider.Offset, NormalWidth, Divider.Height ) ) :
                                      Scale( new Rect( 0, NormalHeight - Camera.camera.rect.yMax * NormalHeight - Divider.Height / 2 + Divider.Offset, NormalWidth, Divider.Height ) );
                GUI.DrawTexture( DividerRect, Divider.Texture );

                Buttons Buttons = GameLogic.Current.GetLocalCharacter() == WhichCharacter.Snow? SnowButtons : SandButtons;
                float ButtonOffset;
                if(SRA.SplitFactor == 0)
                {
                    ButtonOffset = Camera.WhichCharacterToTrack == WhichCharacter.Sand ? UnsplitSandButtonOffset : UnsplitSnowButtonOffset;
                }
                else
                {
                    ButtonOffset = 0;
                }
                if(!Camera.IsEmotionButtonsDisabled && Character.Emotioneer != null)
                {
                    if(Button(Buttons.Happy, Character.Emotioneer.EmotionState == EmotionState.Happy, 0, ButtonOffset))
                    {
                        if(Character.Emotioneer.EmotionState == EmotionState.Happy)
                        {
                            Character.Emotioneer.SetEmotionState(EmotionState.Neutral);
                        }
                        else
                        {
                            Character.Emotioneer.SetEmotionState(EmotionState.Happy);
                        }
                    }
                    if(Button(Buttons.Confused, Character.Emotioneer.EmotionState == EmotionState.Confused, 0, ButtonOffset))
                    {
                        if(Character.Emotioneer.EmotionState == EmotionState.Confused)
                        {
                            Character.Emotioneer.SetEmotionState(EmotionState.Neutral);
                        }
                        else
                        {
                            Character.Emotioneer.SetEmotionState(EmotionState.Confused);
                        }
                    }
                    if(Button(Buttons.Sad, Character.Emotioneer.EmotionState == EmotionState.Sad, 0, ButtonOffset))
                    {
                        if(Character.Emotioneer.EmotionState == EmotionState.Sad)
                        {
                            Character.Emotioneer.SetEmotionState(EmotionState.Neutral);
                        }
                        else
                        {
                            Character.Emotioneer.SetEmotionState(EmotionState.Sad);
                        }
                    }
                }
                // The zoom button also shows as selected for the second half of each second while
                // the active platform has an enabled ZoomBlink, which makes it blink once per
                // second.
                ZoomBlink ZoomBlinker  = Character.ActivePlatform != null ? Character.ActivePlatform.GetComponent<ZoomBlink>() : null;
                bool BlinkingForPlatfm = ZoomBlinker != null && ZoomBlinker.enabled && Time.time % 1 >= 0.5f;
                if(!Camera.IsZoomDisabled)
                {
                    if(Button(Buttons.Zoom, Camera.IsZoomed || BlinkingForPlatfm, 0, ButtonOffset))
                    {
                        Camera.SetZoom(!Camera.IsZoomed);
                    }
                }
                // While the puppeteer controls the character, hover over the buttons is not
                // reported.
                if(Character.Puppeteer != null && Character.Puppeteer.IsControlling)
                {
                    _responded = false;
                }
                // Restores the tint so later GUI code is not faded or darkened.
                GUI.color = OriginalColor;
            }
        }
    }

    public enum HAlignment
    {
        Left,
        Center,
        Right
    }

    public enum VAlignment
    {
        Top,
        Center,
        Bottom
    }

    /// <summary>
    /// Places a button inside the local camera's viewport, or inside the full reference screen when
    /// there is no camera, and returns true on a click.
    /// </summary>
    private bool Button(ButtonInfo Info, bool Selected, float XOffset = 0, float YOffset = 0)
    {
        CameraLogic Camera = CameraLogic.LocalCamera;
        // Converts the viewport to reference units with y flipped, where top is (1 − y − height) ×
        // 600. For example, rect y 0.5 and height 0.5 give a top of 0 and a height of 300.
        Rect ParentRect = Camera != null ?
                          new Rect( Camera.camera.rect.x * NormalWidth,
                                    (1 - Camera.camera.rect.y - Camera.camera.rect.height) * NormalHeight,
                                    Camera.camera.rect.width * NormalWidth,
                                    Camera.camera.rect.height * NormalHeight ) :
                          new Rect( 0, 0, NormalWidth, NormalHeight );
        float X;
        switch(Info.HorizontalAlignment)
        {
            case HAlignment.Left:
                X = ParentRect.x + Info.XOffset + XOffset;
                break;
            case HAlignment.Center:
                // For example, with a viewport at x 0 and width 800 and a button width of 48,
                // Center gives 400 − 24 = 376 before offsets.
                X = ParentRect.x + ParentRect.width / 2 - Info.Width / 2 + Info.XOffset + XOffset;
                break;
            case HAlignment.Right:
                X = ParentRect.x + ParentRect.width - Info.Width + Info.XOffset + XOffset;
                break;
            default:
                X = 0;
                break;
        }
        float Y;
        switch(Info.VerticalAlignment)
        {
            case VAlignment.Top:
                Y = ParentRect.y + Info.YOffset + YOffset;
                break;
            case VAlignment.Center:
                Y = ParentRect.y + ParentRect.height / 2 - Info.Height / 2 + Info.YOffset + YOffset;
                break;
            case VAlignment.Bottom:
                Y = ParentRect.y + ParentRect.height - Info.Height + Info.YOffset + YOffset;
                break;
            default:
                Y = 0;
                break;
        }
        // Position is worked out in reference units and scaled to pixels only once, here.
        Rect Rect = Scale( new Rect( X, Y, Info.Width, Info.Height ) );
        // Hover is checked whether or not the button is clicked, so RespondedToInput covers plain
        // mouse-over.
        RespondedIfMouseInRect(Rect);
        GUIStyle Style  = Selected ? Info.SelectedStyle : Info.Style;
        string   Text = Selected ? Info.SelectedText  : Info.Text;
        return GUI.Button( Rect, Text, Style );
    }

    private void RespondedIfMouseInRect(Rect Rect)
    {
        if(Rect.Contains( ScreenToGuiPos( Input.mousePosition ) ))
        {
            _responded = true;
        }
    }
}
