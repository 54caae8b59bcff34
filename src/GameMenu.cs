/*
 * Pause menu toggled by Escape and drawn centred on screen above the character buttons. It asks
 * whether to quit: No closes it, while Yes ends any network session, sends a quit event with the
 * last checkpoint and loads scene 0. Below that it lists every quality level as a toggle, plus an
 * easy-jump toggle. When the partner leaves, on either host or client, the label switches to
 * PlayerLeftText and the menu opens.
 */
using System;
using UnityEngine;

[AddComponentMenu("Gui/Game Menu")]
[ExecuteInEditMode]
public class GameMenu: MonoBehaviour
{
    public GUISkin Skin;
    /// <summary>
    /// CharacterGUI hides its buttons while this is true.
    /// </summary>
    [NonSerialized] public bool ShowMenu;
    public float MenuWidth  = 100;
    public float MenuHeight = 100;

    // Yes/No
    public string LabelText;
    public string PlayerLeftText;
    /// <summary>
    /// LabelRect, YesRect, NoRect and QualityRect are offsets from the menu box's top-left corner,
    /// not screen positions.
    /// </summary>
    public Rect LabelRect;
    
    public string YesText;
    public Rect YesRect;
    
    public string NoText;
    public Rect NoRect;

    // Graphics Quality
    public string QualityText;
    public Rect QualityRect;

    // Set when this player presses Yes, so that its own disconnect is not taken for the partner's.
    private bool _quitting;

    /// <summary>
    /// Only the first enabled instance is kept, and disabling clears it only when the disabled
    /// instance is the one held.
    /// </summary>
    public static GameMenu Current
    {
        get;
        private set;
    }

    public void OnEnable()
    {
        if(Current == null)
        {
            Current = this;
        }
    }

    public void OnDisable()
    {
        if(Current == this)
        {
            Current = null;
        }
    }

    public void Update()
    {
        if ( Input.GetKeyDown( KeyCode.Escape ) )
        {
            ShowMenu = !ShowMenu;
        }
    }

    public void OnGUI()
    {
        GUI.depth = 1;

        if ( !ShowMenu )
        {
            return;
        }

        GUI.skin = Skin;
        Rect windowRect = new Rect ( Screen.width / 2f - MenuWidth / 2,
                                     Screen.height / 2f - MenuHeight / 2,
                                     MenuWidth, MenuHeight );
        GUI.Box(windowRect, string.Empty);

        // Over the menu box the cursor is switched to its GUI type.
        if(windowRect.Contains(Event.current.mousePosition) && Cursor.Current != null)
        {
            Cursor.Current.CursorToShow = Cursor.CursorType.GUI;
        }

        Rect labelRect = LabelRect;
        labelRect.x += windowRect.x;
        labelRect.y += windowRect.y;
        GUI.Label(labelRect, LabelText);

        Rect noRect = NoRect;
        noRect.x += windowRect.x;
        noRect.y += windowRect.y;
        GUI.color = Color.green;
        if(GUI.Button(noRect, NoText))
        {
            ShowMenu = false;
        }

        Rect yesRect = YesRect;
        yesRect.x += windowRect.x;
        yesRect.y += windowRect.y;
        GUI.color = Color.red;
        if(GUI.Button(yesRect, YesText))
        {
            if(Network.isServer || Network.isClient)
            {
                _quitting = true;
                Network.Disconnect();
            }

            Mixpanel.SendEvent("quit", new System.Collections.Generic.Dictionary<string, object>{
                { "last_checkpoint", MixpanelEventAction.LastCheckpoint }
            });

            Application.LoadLevel(0);
        }

        GUI.color = Color.white;

        Rect qualityRect = QualityRect;
        qualityRect.x += windowRect.x;
        qualityRect.y += windowRect.y;
        
        GUILayout.BeginArea(qualityRect);
        GUILayout.Label(QualityText);
        foreach(string qualityName in QualitySettings.names)
        {
            int qualityIndex = Array.IndexOf(QualitySettings.names, qualityName);
            // The toggle shown checked is the current level. Clicking an unchecked one returns
            // true and switches to it, and clicking the checked one changes nothing.
            if(GUILayout.Toggle(QualitySettings.GetQualityLevel() == qualityIndex, qualityName))
            {
                QualitySettings.SetQualityLevel(qualityIndex);
            }
        }

        GUILayout.Space(20);// Add some space between the quality settings and the mode settings

        // Writes the static flag on CharacterLogic on every GUI pass while the menu is open.
        CharacterLogic.EnableEasyJumpMode = GUILayout.Toggle(CharacterLogic.EnableEasyJumpMode, "Easy Jump Mode");
        
        GUILayout.EndArea();
    }

    public void OnPlayerDisconnected(NetworkPlayer player)
    {
		LabelText = PlayerLeftText;
        ShowMenu = true;

        Mixpanel.SendEvent("partner_disconnected", new System.Collections.Generic.Dictionary<string, object>{
            { "last_checkpoint", MixpanelEventAction.LastCheckpoint }
        });
    }

    /// <summary>
    /// Fires when this player, as a client, loses the host, and gives the same label and event as a
    /// partner leaving a host, unless this player left by pressing Yes.
    /// </summary>
    public void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if(_quitting)
        {
            return;
        }

		LabelText = PlayerLeftText;
        ShowMenu = true;

        Mixpanel.SendEvent("partner_disconnected", new System.Collections.Generic.Dictionary<string, object>{
            { "last_checkpoint", MixpanelEventAction.LastCheckpoint }
        });
    }
}
