using System;
using UnityEngine;
using Xunit;

public class GuiTests
{
	const string MenuLabel = "Do you want to quit?";

	static void StartLevel() {
		TestHost.Start();
		EngineHost.LoadScene(Scenes.Level);
		EngineHost.Frame();
	}

	static void OpenMenu() {
		TestHost.Press(KeyCode.Escape);
		EngineHost.Frame();
	}

	[Fact]
	public void VersionUpdateScreenShowsTheServerVersionAndDownloadOrQuitOrEscapeQuits() {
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
	}

	[Fact]
	public void EscapeTogglesThePauseMenuNoClosesItAndYesLeavesTheSessionForLevelZero() {
		StartLevel();
		Assert.Null(TestHost.Drawn(MenuLabel));
		OpenMenu();
		Assert.NotNull(TestHost.Drawn(MenuLabel));
		OpenMenu();
		Assert.Null(TestHost.Drawn(MenuLabel));
		OpenMenu();
		TestHost.Click("No");
		Assert.Null(TestHost.Drawn(MenuLabel));

		if (!Network.isServer) Network.InitializeServer(1, 25000, false);
		OpenMenu();
		TestHost.Click("Yes");
		Assert.False(Network.isServer);
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void QualityTogglesSwitchLevelAndEasyJumpToggleFlipsThePersistedSetting() {
		StartLevel();
		OpenMenu();
		string[] names = QualitySettings.names;
		int other = (QualitySettings.GetQualityLevel() + 1) % names.Length;
		TestHost.Click(names[other]);
		Assert.Equal(other, QualitySettings.GetQualityLevel());
		Assert.Equal("Toggle(on)", TestHost.Drawn(names[other]).Kind);
		TestHost.Click(names[other]); // the checked one stays checked
		Assert.Equal(other, QualitySettings.GetQualityLevel());

		bool easy = CharacterLogic.EnableEasyJumpMode;
		TestHost.Click("Easy Jump Mode");
		Assert.Equal(!easy, CharacterLogic.EnableEasyJumpMode);
		EngineHost.Reset(); // a restart reads the saved setting
		Assert.Equal(!easy, CharacterLogic.EnableEasyJumpMode);
	}
}
