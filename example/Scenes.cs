// The game's scenes, built from code as a designer would place them in the editor, with blank
// placeholder art. Level 0 is the splash screen.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Registers each scene by name together with the method that builds it, and holds small
	/// helpers for placeholder textures and timed screen elements. Each builder creates its
	/// GameObjects, adds the screen components and fills in their fields. The splash builder alone
	/// also creates the error reporter and level loader, and it chains its title into the logo and
	/// click prompt through NextScreens. The automatch screen and the network menu share one game
	/// type name, and both lead into the single level.
	/// </summary>
	public const string Splash = "Splash Screen", Automatch = "Automatch Screen", NetworkMenu = "Network Menu",
		VersionUpdate = "Version Update Screen", Level = "Level 1";
	public const string GameTypeName = "WAY";

	/// Registers every scene in build order.
	public static void RegisterAll() {
		// The scene names are the constants above, so Level always refers to the scene built by
		// BuildLevel.
		EngineHost.RegisterScene(Splash, BuildSplashScreen);
		EngineHost.RegisterScene(Automatch, BuildAutomatchScreen);
		EngineHost.RegisterScene(NetworkMenu, BuildNetworkMenu);
		EngineHost.RegisterScene(VersionUpdate, BuildVersionUpdateScreen);
		EngineHost.RegisterScene(Level, BuildLevel);
	}

	/// A blank placeholder texture (no art ships with the host).
	public static Texture Tex(string name, int width = 64, int height = 64) {
		// Width and height default to 64, so Tex("Title", 400, 200) gives a 400 by 200 texture and
		// Tex("flame1") gives a 64 by 64 one.
		return new Texture(name) { width = width, height = height };
	}

	// Objects every screen keeps: the error reporter and the one network level loader.
	static void Persistent() {
		new GameObject("Error Reporter").AddComponent<ErrorReporter>();
		new GameObject("Network Level Loader").AddComponent<NetworkLevelLoader>();
	}

	/// <summary>
	/// NextScreens starts as an empty array, so an element that chains to nothing has no successors
	/// rather than null. The frames keep the order they are passed in.
	/// </summary>
	static ScreenElement Element(string name, Rect rect, float fadeTime, float nextPause, params Texture[] frames) {
		ScreenElement e = new GameObject(name).AddComponent<ScreenElement>();
		e.TextureRect = rect;
		e.TexFrames = frames;
		e.FadeTime = fadeTime;
		e.NextPause = nextPause;
		e.NextScreens = new ScreenElement[0];
		return e;
	}

	public static void BuildSplashScreen() {
		// Persistent is called only here, so these objects are created when the splash screen is
		// built.
		Persistent();
		ScreenElement title = Element("Title", new Rect(200, 150, 400, 200), 1f, 2f, Tex("Title", 400, 200));
		ScreenElement way = Element("Way Logo", new Rect(250, 120, 300, 240), 1f, 0f, Tex("WayLogo1"), Tex("WayLogo2"), Tex("WayLogo3"));
		way.IsPlaying = true;
		ScreenElement mouse = Element("Click To Start", new Rect(350, 450, 100, 100), 0.5f, 0f, Tex("MouseClick1"), Tex("MouseClick2"));
		mouse.IsPlaying = true;
		// The title fades in over 1 second and pauses 2 seconds; the logo and click prompt are its
		// successors.
		title.NextScreens = new[] { way, mouse };

		SplashScreen splash = new GameObject("Splash Screen").AddComponent<SplashScreen>();
		splash.Background = Tex("SplashBackground", 800, 600);
		splash.TitleElement = title;
		splash.Way = way;
		splash.Mouse = mouse;
	}

	public static void BuildAutomatchScreen() {
		AutomatchScreen screen = new GameObject("Automatch Screen").AddComponent<AutomatchScreen>();
		screen.GameTypeName = GameTypeName;
		screen.StartScene = Level;
		screen.Background = Tex("AutomatchBackground", 800, 600);
		screen.DefaultTwitterText = "Looking for a partner to play WAY with!";
		screen.SearchTimeMin = 5f;
		screen.SearchTimeMax = 10f;
		screen.HostListRefreshInterval = 2.5f;
		// The searching animation the screen draws while it looks for a partner.
		ScreenElement searching = Element("Searching", new Rect(300, 200, 200, 200), 0.5f, 0f, Tex("Searching1"), Tex("Searching2"), Tex("Searching3"));
		searching.InitAlpha = 1f;
		searching.IsPlaying = true;
	}

	public static void BuildNetworkMenu() {
		NetworkMenu menu = new GameObject("Network Menu").AddComponent<NetworkMenu>();
		menu.GameTypeName = GameTypeName;
		menu.GameName = "My Game";
		menu.LevelOptions = new[] { Level };
		menu.Background = Tex("MenuBackground", 800, 600);
	}

	public static void BuildVersionUpdateScreen() {
		VersionUpdateScreen screen = new GameObject("Version Update Screen").AddComponent<VersionUpdateScreen>();
		screen.Background = Tex("UpdateBackground", 800, 600);
		// The {0} is a format slot in the message text.
		screen.MessageTextFormat = "A new version ({0}) is available.";
		screen.DownloadButtonText = "download";
		screen.QuitButtonText = "quit";
	}
}
