/*
 * Drives the game's on-screen interface from outside: the version-update screen, the pause menu
 * and its settings, the character buttons and their layout, hover and tint feedback, the cursor
 * and the loading icon. Input goes in through TestHost and EngineHost, frames are stepped by hand,
 * and each assertion finds what was drawn by its label or texture name. Hover and OpenMenu step
 * one frame after their input, because the GUI only reacts on the frame that follows.
 * VersionUpdateScreen's static fields are changed by one test and set back at its end, so later
 * tests see the defaults.
 */
using System;
using UnityEngine;
using Xunit;

public class GuiTests
{
	/// <summary>
	/// The pause menu's question; whether it is among the drawn items tells the tests if the menu
	/// is open.
	/// </summary>
	const string MenuLabel = "Do you want to quit?";

	// The pointer rests over a control for a frame, as a player's does.
	static void Hover(string text) {
		Rect r = TestHost.Drawn(text).Rect;
		// GUI rects run top-down while the mouse runs bottom-up, so the centre's y is flipped: a
		// 72-high rect at y 10 on a 900-high screen puts the pointer at 900 - 10 - 36 = 854.
		EngineHost.Mouse(r.x + r.width / 2, Screen.height - r.y - r.height / 2);
		EngineHost.Frame();
	}

	static void ClickButton(string text) {
		// Hovering first lets the GUI see the pointer over the button for a frame before the click
		// arrives.
		Hover(text);
		TestHost.Click(text);
	}

	static DrawnItem DrawnCursor() {
		// The first drawn item whose texture name ends in Cursor; the tests expect null here when
		// no cursor is drawn.
		return EngineHost.Drawn.Find(d => d.Texture != null && d.Texture.EndsWith("Cursor"));
	}

	static void OpenMenu() {
		// Escape toggles the menu, so two calls open it and then close it again.
		TestHost.Press(KeyCode.Escape);
		EngineHost.Frame();
	}

	[Fact]
	public void VersionUpdateScreenShowsTheServerVersionAndDownloadOrQuitOrEscapeQuits() {
		// Each pass restarts the host and rebuilds the screen, so the three ways out are checked
		// apart; all three must ask to quit, and only download may open the link.
		foreach (string leave in new[] { "download", "quit", "Escape" }) {
			TestHost.Start(false);
			VersionUpdateScreen.ServerVersion = "1.4";
			VersionUpdateScreen.DownloadLink = "http://127.0.0.1/way-1.4";
			EngineHost.LoadScene(Scenes.VersionUpdate);
			EngineHost.Frame();
			Assert.NotNull(TestHost.Drawn("A new version (1.4) is available."));
			if (leave == "Escape") TestHost.Press(KeyCode.Escape); else TestHost.Click(leave);
			Assert.True(EngineHost.QuitRequested, leave);
			Assert.Equal(leave == "download" ? new[] { "http://127.0.0.1/way-1.4" } : new string[0], EngineHost.OpenedUrls);
		}
		// These are static fields, so the values set above would otherwise carry into other tests.
		VersionUpdateScreen.ServerVersion = "1.0"; // the defaults, for the tests that follow
		VersionUpdateScreen.DownloadLink = "http://www.studio.example";
	}

	[Fact]
	public void EscapeTogglesThePauseMenuNoClosesItAndYesLeavesTheSessionForLevelZero() {
		TestHost.Level();
		Assert.Null(TestHost.Drawn(MenuLabel));
		OpenMenu();
		Assert.NotNull(TestHost.Drawn(MenuLabel));
		OpenMenu();
		Assert.Null(TestHost.Drawn(MenuLabel));
		OpenMenu();
		TestHost.Click("No");
		Assert.Null(TestHost.Drawn(MenuLabel));

		// A server with one connection slot gives Yes a session to leave; the guard avoids
		// starting a second one.
		if (!Network.isServer) Network.InitializeServer(1, 25000, false);
		OpenMenu();
		TestHost.Click("Yes");
		Assert.False(Network.isServer);
		// Yes must both stop the server and return to scene 0, whose splash is drawn only after
		// the next frame.
		Assert.Equal(0, Application.loadedLevel);
		EngineHost.Frame();
		Assert.NotNull(TestHost.Drawn("SplashBackground"));
	}

	[Fact]
	public void QualityTogglesSwitchLevelAndEasyJumpToggleFlipsThePersistedSetting() {
		TestHost.Level();
		OpenMenu();
		string[] names = QualitySettings.names;
		// The next quality level, wrapping past the last: with six levels and 5 current this gives
		// 0, so the click always picks a new one.
		int other = (QualitySettings.GetQualityLevel() + 1) % names.Length;
		TestHost.Click(names[other]);
		Assert.Equal(other, QualitySettings.GetQualityLevel());
		Assert.Equal("Toggle(on)", TestHost.Drawn(names[other]).Kind);
		TestHost.Click(names[other]); // the checked one stays checked
		Assert.Equal(other, QualitySettings.GetQualityLevel());

		bool easy = CharacterLogic.EnableEasyJumpMode;
		TestHost.Click("Easy Jump Mode");
		Assert.Equal(!easy, CharacterLogic.EnableEasyJumpMode);
		// Reset acts as a restart, so the flipped value must come back from the saved setting.
		EngineHost.Reset(); // a restart reads the saved setting
		Assert.Equal(!easy, CharacterLogic.EnableEasyJumpMode);
	}

	[Fact]
	public void CharacterButtonsAndHotkeysSetTheEmotionAgainReturnsToNeutralZoomToggles() {
		CharacterLogic snow = TestHost.Level(true);
		Assert.Equal(WhichCharacter.Snow, snow.WhichCharacterIsThis);
		ClickButton("Happy");
		Assert.Equal(EmotionState.Happy, snow.Emotioneer.EmotionState);
		Assert.Equal("SnowHappySelected", TestHost.Drawn("Happy").Style);
		ClickButton("Sad");
		Assert.Equal(EmotionState.Sad, snow.Emotioneer.EmotionState);
		// A second click on the selected emotion turns it off, back to Neutral.
		ClickButton("Sad");
		Assert.Equal(EmotionState.Neutral, snow.Emotioneer.EmotionState);
		// The number key behaves like its button: Alpha2 selects Confused, and a second press
		// clears it.
		TestHost.Press(KeyCode.Alpha2);
		Assert.Equal(EmotionState.Confused, snow.Emotioneer.EmotionState);
		TestHost.Press(KeyCode.Alpha2);
		Assert.Equal(EmotionState.Neutral, snow.Emotioneer.EmotionState);

		CameraLogic camera = CameraLogic.LocalCamera;
		// The button and the Z key share one toggle, so the key undoes the click.
		ClickButton("Zoom");
		Assert.True(camera.IsZoomed);
		TestHost.Press(KeyCode.Z);
		Assert.False(camera.IsZoomed);
	}

	[Fact]
	public void ButtonsAndDividerArePlacedByAlignmentInTheLocalViewportAndScaled() {
		TestHost.Level(true);
		EngineHost.SetScreen(1600, 900); // x 2, y 1.5
		// Normalised bottom-up viewport from x 0.25 to 0.75 and y 0.5 up: the top half of the
		// screen, hence y 0 in GUI units.
		CameraLogic.LocalCamera.GetComponent<ScreenRectAction>().FullRect = new Rect(0.25f, 0.5f, 0.5f, 0.5f);
		CharacterGUI.Buttons snow = CharacterGUI.Current.SnowButtons;
		snow.Confused.VerticalAlignment = CharacterGUI.VAlignment.Center;
		snow.Sad.HorizontalAlignment = CharacterGUI.HAlignment.Center;
		snow.Sad.VerticalAlignment = CharacterGUI.VAlignment.Bottom;
		EngineHost.Frame();
		// the viewport in reference units: x 200, y 0, 400 x 300; the buttons 48 x 48, offset y +10
		Assert.Equal(new Rect(2 * 210, 1.5f * 10, 96, 72), TestHost.Drawn("Happy").Rect);
		// Centred vertically: half the 300 height less half the 48 button, plus the 10 offset; x
		// 264 lies 54 right of Happy.
		Assert.Equal(new Rect(2 * 264, 1.5f * (150 - 24 + 10), 96, 72), TestHost.Drawn("Confused").Rect);
		// Bottom-aligned: 300 - 48 + 10 gives 262 before the 1.5 scale.
		Assert.Equal(new Rect(2 * (400 - 24 + 118), 1.5f * (300 - 48 + 10), 96, 72), TestHost.Drawn("Sad").Rect);
		// Zoom ends 10 short of the viewport's right edge at 600.
		Assert.Equal(new Rect(2 * (600 - 48 - 10), 1.5f * 10, 96, 72), TestHost.Drawn("Zoom").Rect);
		// Snow's divider on the viewport's top edge, centred by half its height
		Assert.Equal(new Rect(0, 1.5f * -2.5f, 1600, 7.5f), TestHost.Drawn("SnowDividerUnsplit").Rect);

		TestHost.Press(KeyCode.O); // Sand becomes the local character: its set, at the bottom of its full viewport
		EngineHost.Frame();
		Assert.Equal("SandHappy", TestHost.Drawn("Happy").Style);
		// Sand's viewport is the full 600 high, so its bottom-aligned button sits at 600 - 48 - 10
		// = 542 and its divider centres on the bottom edge at 597.5.
		Assert.Equal(new Rect(2 * 10, 1.5f * (600 - 48 - 10), 96, 72), TestHost.Drawn("Happy").Rect);
		Assert.Equal(new Rect(0, 1.5f * 597.5f, 1600, 7.5f), TestHost.Drawn("SandDividerUnsplit").Rect);
	}

	[Fact]
	public void HoverIsReportedNextFrameTintFollowsFadeAndPuppeteerMenuHidesButtonsZoomBlinks() {
		CharacterLogic snow = TestHost.Level(true);
		CharacterGUI gui = CharacterGUI.Current;
		Hover("Happy");
		// Hover is reported a frame late: false right after the hover frame, true on the next, and
		// after the pointer leaves it stays true one more frame before clearing.
		Assert.False(gui.RespondedToInput);
		EngineHost.Frame();
		Assert.True(gui.RespondedToInput);
		EngineHost.Mouse(400, 300);
		EngineHost.Frame();
		Assert.True(gui.RespondedToInput);
		EngineHost.Frame();
		Assert.False(gui.RespondedToInput);

		CameraLogic.LocalCamera.GetComponent<CCFadeEffect>().SetAlpha(Color.black, 0.4f);
		EngineHost.Frame();
		// A 0.4 black fade tints the buttons to 1 - 0.4 = 0.6 grey while alpha stays full.
		Assert.Equal(new Color(0.6f, 0.6f, 0.6f, 1), TestHost.Drawn("Happy").Color);
		EngineHost.MouseButton(0, true); // a gesture: the puppeteer takes the arms
		EngineHost.Frame();
		Assert.True(snow.Puppeteer.IsControlling);
		// While the puppeteer holds the arms the buttons drop to 0.25 alpha.
		Assert.Equal(0.25f, TestHost.Drawn("Happy").Color.a);
		EngineHost.MouseButton(0, false);

		OpenMenu();
		// The open menu hides the character buttons entirely.
		Assert.Null(TestHost.Drawn("Happy"));
		OpenMenu();

		snow.SetPosition(new Vector3(Scenes.LiftX, 0.5f, 0)); // onto the lift, whose ZoomBlink makes the button blink
		// Steps to 0.1 s past the next whole second so the blink phase is known: at 3.7 it waits
		// 0.4 s to reach 4.1, and half a second later the style has flipped.
		EngineHost.Seconds(1 - Time.time % 1 + 0.1f);
		Assert.Equal("SnowZoom", TestHost.Drawn("Zoom").Style);
		EngineHost.Seconds(0.5f);
		Assert.Equal("SnowZoomSelected", TestHost.Drawn("Zoom").Style);
	}

	[Fact]
	public void CursorDrawsTheTypeAskedRotatedAwayFromTheCharacterFadedWhileMovingHiddenForScreenshots() {
		CharacterLogic snow = TestHost.Level(true);
		Vector3 feet = CameraLogic.LocalCamera.camera.WorldToScreenPoint(snow.transform.position);
		EngineHost.Mouse(feet.x + 100, feet.y); // right of the character
		EngineHost.Frames(2);
		Assert.Equal("PointCursor", DrawnCursor().Texture);
		// The pointer 100 pixels right of the character turns the cursor to 90 degrees; folding
		// into 0 to 360 lets -270 match as well.
		Assert.Equal(90, (DrawnCursor().Rotation + 360) % 360, 1);
		Cursor.Current.CursorToShow = Cursor.CursorType.Paint; // as the drawing plane asks
		EngineHost.Frame();
		Assert.Equal("PaintCursor", DrawnCursor().Texture);
		// The request lasts one frame; with no new one the cursor falls back to the pointer.
		EngineHost.Frame();
		Assert.Equal("PointCursor", DrawnCursor().Texture);
		Hover("Happy");
		EngineHost.Frames(2);
		Assert.Equal("GUICursor", DrawnCursor().Texture);
		OpenMenu();
		// Menu controls show the GUI cursor too, not only the character buttons.
		Hover("Graphics Quality");
		EngineHost.Frames(2);
		Assert.Equal("GUICursor", DrawnCursor().Texture);
		OpenMenu();

		// Holding D moves the character, and the cursor fades to FadedAlpha while it moves.
		EngineHost.Hold(KeyCode.D, true);
		EngineHost.Frames(2);
		Assert.Equal(Cursor.Current.FadedAlpha, DrawnCursor().Color.a);
		EngineHost.Hold(KeyCode.D, false);
		Cursor.Current.IsHidden = true; // as the screenshot taker does
		EngineHost.Frame();
		Assert.Null(DrawnCursor());
	}

	[Fact]
	public void LoadingIconSpinsUntilBothCharactersAreSpawnedAndWhileALevelLoads() {
		TestHost.Level();
		EngineHost.Frame();
		float before = TestHost.Drawn("LoadingIcon").Rotation;
		EngineHost.Frame();
		Assert.Equal(new Rect(360, 260, 80, 80), TestHost.Drawn("LoadingIcon").Rect);
		// One frame turns the icon 6 degrees, which at 360 a second means frames of 1/60 s.
		Assert.Equal(6, TestHost.Drawn("LoadingIcon").Rotation - before, 3); // 360 a second
		TestHost.Press(KeyCode.P); // the other character spawns
		EngineHost.Frame();
		Assert.Null(TestHost.Drawn("LoadingIcon"));
		// Loading a level brings the icon back even with both characters present.
		NetworkLevelLoader.Instance.LoadLevel(Scenes.Level);
		EngineHost.Frame();
		Assert.NotNull(TestHost.Drawn("LoadingIcon"));
	}
}
