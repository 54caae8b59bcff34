// The level's on-screen controls, placed as a designer would: the pause menu (GameMenu), the
// character buttons (CharacterGUI), the cursor and the loading icon, with blank placeholder art.
using UnityEngine;

public static partial class Scenes
{
	static partial void AddLevelGui() {
		GameMenu menu = new GameObject("Game Menu").AddComponent<GameMenu>();
		menu.Skin = new GUISkin { name = "GameMenuSkin" };
		menu.MenuWidth = 300;
		menu.MenuHeight = 340;
		menu.LabelText = "Do you want to quit?";
		menu.PlayerLeftText = "Your partner has left the game.";
		menu.LabelRect = new Rect(20, 15, 260, 30);
		menu.YesText = "Yes";
		menu.YesRect = new Rect(20, 50, 120, 30);
		menu.NoText = "No";
		menu.NoRect = new Rect(160, 50, 120, 30);
		menu.QualityText = "Graphics Quality";
		menu.QualityRect = new Rect(20, 95, 260, 235);

		CharacterGUI gui = new GameObject("Character GUI").AddComponent<CharacterGUI>();
		gui.SnowButtons = ButtonSet("Snow", CharacterGUI.VAlignment.Top, 10);
		gui.SandButtons = ButtonSet("Sand", CharacterGUI.VAlignment.Bottom, -10);
		gui.SnowDivider = Divider("SnowDivider");
		gui.SandDivider = Divider("SandDivider");
		gui.SnowDividerUnsplit = Divider("SnowDividerUnsplit");
		gui.SandDividerUnsplit = Divider("SandDividerUnsplit");

		Cursor cursor = new GameObject("Cursor").AddComponent<Cursor>();
		cursor.GUICursor = Tex("GUICursor", 32, 32);
		cursor.PointCursor = Tex("PointCursor", 32, 32);
		cursor.ZoomCursor = Tex("ZoomCursor", 32, 32);
		cursor.HeadCursor = Tex("HeadCursor", 32, 32);
		cursor.HeadTiltCursor = Tex("HeadTiltCursor", 32, 32);
		cursor.PullCursor = Tex("PullCursor", 32, 32);
		cursor.PaintCursor = Tex("PaintCursor", 32, 32);

		// Standing on the lift makes the zoom button blink.
		GameObject.Find("Lift").AddComponent<ZoomBlink>();

		LoadingIcon icon = new GameObject("Loading Icon").AddComponent<LoadingIcon>();
		icon.Icon = new Texture2D(64, 64) { name = "LoadingIcon" };
	}

	// Happy, Confused and Sad side by side from the left edge of the viewport, Zoom at the right;
	// hotkeys 1, 2, 3 and Z.
	static CharacterGUI.Buttons ButtonSet(string who, CharacterGUI.VAlignment edge, float yOffset) {
		return new CharacterGUI.Buttons {
			Happy = Button(who, "Happy", CharacterGUI.HAlignment.Left, 10, edge, yOffset, KeyCode.Alpha1),
			Confused = Button(who, "Confused", CharacterGUI.HAlignment.Left, 64, edge, yOffset, KeyCode.Alpha2),
			Sad = Button(who, "Sad", CharacterGUI.HAlignment.Left, 118, edge, yOffset, KeyCode.Alpha3),
			Zoom = Button(who, "Zoom", CharacterGUI.HAlignment.Right, -10, edge, yOffset, KeyCode.Z)
		};
	}

	static CharacterGUI.ButtonInfo Button(string who, string what, CharacterGUI.HAlignment h, float x, CharacterGUI.VAlignment v, float y, KeyCode hotkey) {
		return new CharacterGUI.ButtonInfo {
			Text = what, SelectedText = what, Style = who + what, SelectedStyle = who + what + "Selected",
			HorizontalAlignment = h, XOffset = x, VerticalAlignment = v, YOffset = y, Hotkeys = new[] { hotkey }
		};
	}

	static CharacterGUI.DividerInfo Divider(string name) {
		return new CharacterGUI.DividerInfo { Texture = Tex(name, 800, 8) };
	}
}
