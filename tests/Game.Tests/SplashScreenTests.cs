/*
 * Runs the opening screens from the first scene: the title fades in and hands over to the logo
 * screens, a logo's frames loop or hold on the last, and the splash is left by a click, P or
 * Escape.
 */
using UnityEngine;
using Xunit;

public class SplashScreenTests
{
	[Fact]
	public void TitleFadesInThenHandsOverToTheNextScreensWhoseFramesAdvance() {
		TestHost.Start();
		EngineHost.Seconds(0.5f);
		float half = TestHost.Drawn("Title").Color.a;
		Assert.InRange(half, 0.4f, 0.6f);
		EngineHost.Seconds(0.6f);
		Assert.Equal(1f, TestHost.Drawn("Title").Color.a);
		Assert.Equal(0f, Logo().Color.a);
		// hold NextPause (2 s), fade out (1 s), then the next screens fade in
		EngineHost.Seconds(3.5f);
		Assert.Equal(0f, TestHost.Drawn("Title").Color.a);
		EngineHost.Seconds(1.1f);
		Assert.Equal(1f, Logo().Color.a);
	}

	/// <summary>
	/// The logo is found by its texture name prefix because its drawn entry carries no text; null
	/// when it is not drawn.
	/// </summary>
	static DrawnItem Logo() {
		return EngineHost.Drawn.Find(d => d.Texture != null && d.Texture.StartsWith("WayLogo"));
	}

	[Fact]
	public void FramesLoopOrHoldOnTheLast() {
		TestHost.Start();
		ScreenElement way = GameObject.Find("Way Logo").GetComponent<ScreenElement>();
		way.PausePeriod = 0.1f;
		EngineHost.Seconds(0.36f);
		Assert.Equal(0, way.CurrentFrame); // three steps over three frames wrap to the first
		way.IsLoop = false;
		EngineHost.Seconds(0.5f);
		Assert.Equal(2, way.CurrentFrame);
	}

	[Fact]
	public void StartMakesAnAnalyticsIdAndClickPAndEscapeLeaveTheSplash() {
		TestHost.Start();
		EngineHost.Frame();
		// One frame of the splash sets a non-empty analytics id.
		Assert.False(string.IsNullOrEmpty(Mixpanel.DistinctID));

		TestHost.Click(400, 300);
		Assert.Equal("Automatch Screen", Application.loadedLevelName);

		TestHost.Start();
		TestHost.Press(KeyCode.P);
		Assert.Equal("Network Menu", Application.loadedLevelName);

		TestHost.Start();
		// A running server shows that Escape also shuts the server down before quitting.
		Network.InitializeServer(1, 25000, false);
		TestHost.Press(KeyCode.Escape);
		Assert.True(EngineHost.QuitRequested);
		Assert.False(Network.isServer);
	}
}
