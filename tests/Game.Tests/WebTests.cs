/*
 * Tests the game's web behaviour against a web server that runs in the test process. A module
 * initializer starts that server and publishes its port before any test runs. Each test starts the
 * game through TestHost and drives frames and input through EngineHost. It then checks what the
 * server recorded (tracked events, tweets) and what the game logged, drew or saved in PlayerPrefs.
 * All tests share one server, so its lists are read under a lock on it, and tests that change its
 * settings put them back in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// The stand-in web server, started in this process before any test: every web request of every test goes there.
static class WebStandIn
{
	/// <summary>
	/// Out is set to TextWriter.Null, which discards whatever is written to it.
	/// </summary>
	public static readonly WebServices Server = new WebServices { Out = TextWriter.Null };
	public static int Port;

	/// <summary>
	/// A module initializer runs when the module loads, before any test code, so Port is set before
	/// the first request.
	/// </summary>
	[ModuleInitializer]
	internal static void Start() {
		Port = Server.Start(0);
		Environment.SetEnvironmentVariable(WWW.StandInPortVariable, Port.ToString());
	}
}

public class WebTests
{
	static WebServices Server { get { return WebStandIn.Server; } }

	// The events the tracking endpoint got for the current analytics id.
	static TrackedEvent[] Events(string name) {
		// Pending web requests are finished first, so events sent during the last frames are on
		// the server before its list is read.
		EngineHost.FinishWebRequests();
		// Only events whose distinct_id matches the current Mixpanel.DistinctID count, and the
		// lock guards Events while ToArray copies it.
		lock (Server) return Server.Events.Where(e => e.Name == name && e.Properties.GetProperty("distinct_id").GetString() == Mixpanel.DistinctID).ToArray();
	}

	static string Prop(TrackedEvent e, string name) { return e.Properties.GetProperty(name).ToString(); }

	[Fact]
	public void EventsReachTheTrackingEndpointWithTokenIdTimeAndProperties() {
		TestHost.Start();
		EngineHost.Frame();
		TrackedEvent loaded = Events("game_loaded").Single();
		Assert.Equal("YOUR_MIXPANEL_TOKEN", Prop(loaded, "token"));
		// The time property must be Unix seconds from within the last minute.
		Assert.InRange(long.Parse(Prop(loaded, "time")), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds());

		TestHost.Click(400, 300);
		EngineHost.Seconds(1.5f);
		TestHost.Press(KeyCode.Escape);
		Assert.Single(Events("automatch_started"));
		// InvariantCulture makes "1.5" parse the same whatever the machine's decimal separator is.
		float duration = float.Parse(Prop(Events("automatch_cancelled").Single(), "duration"), System.Globalization.CultureInfo.InvariantCulture);
		Assert.InRange(duration, 1.5f, 1.6f + 5f); // plus a random start offset up to SearchTimeMax - SearchTimeMin
	}

	[Fact]
	public void ReleaseVersionCheckOpensTheUpdateScreenOrWarnsAndStays() {
		try {
			Server.VersionFile = "1.4\nhttp://www.studio.example/way-1.4";
			TestHost.Start(true, false);
			EngineHost.Frames(2);
			Assert.Equal("Version Update Screen", Application.loadedLevelName);
			Assert.Equal("1.4", VersionUpdateScreen.ServerVersion);
			Assert.Equal("http://www.studio.example/way-1.4", VersionUpdateScreen.DownloadLink);

			// Shift held at the start, or a development build, skips the check
			TestHost.Start(true, false);
			EngineHost.Hold(KeyCode.LeftShift, true);
			EngineHost.Frames(3);
			Assert.Equal("Splash Screen", Application.loadedLevelName);
			TestHost.Start(true, true);
			EngineHost.Frames(3);
			Assert.Equal("Splash Screen", Application.loadedLevelName);

			// A file with only a version line is rejected with a warning, and the game stays on
			// the splash screen.
			Server.VersionFile = "1.4";
			TestHost.Start(true, false);
			EngineHost.Frames(3);
			Assert.Equal("Splash Screen", Application.loadedLevelName);
			Assert.Contains("Warning: Expected at least 2 lines in way version file but received only 1.", EngineHost.Log);

			// With no version file, the server answers 404, as the asserted warning shows.
			Server.VersionFile = null;
			TestHost.Start(true, false);
			EngineHost.Frames(3);
			Assert.Equal("Splash Screen", Application.loadedLevelName);
			Assert.Contains("Warning: Failed fetching Way version number from URL http://www.studio.example/wayversion.txt: 404 Not Found", EngineHost.Log);

			Server.VersionFile = "1.3\nhttp://www.studio.example";
			TestHost.Start(true, false);
			EngineHost.Frames(3);
			Assert.Equal("Splash Screen", Application.loadedLevelName);
			Assert.Contains("Log: Version check passed.", EngineHost.Log);
		} finally {
			// The default comes from a fresh WebServices, because the shared server outlives this
			// test.
			Server.VersionFile = new WebServices().VersionFile;
		}
	}

	static void StartAutomatch() {
		TestHost.Start();
		TestHost.Click(400, 300);
	}

	// A frame first, so that a GUILayout area whose content just changed has settled.
	static void Click(string text) {
		EngineHost.Frame();
		TestHost.Click(text);
	}

	/// <summary>
	/// The click focuses the first text field. Backspaces, one per character already there, clear
	/// it, then the pin is typed. A frame lets the field take the text before Next is clicked.
	/// </summary>
	static void EnterPin(string pin) {
		EngineHost.Frame();
		DrawnItem field = EngineHost.Drawn.Find(d => d.Kind.StartsWith("TextField"));
		TestHost.Click(field.Rect.x + 5, field.Rect.y + 5);
		EngineHost.Type(new string('\b', field.Text.Length) + pin);
		EngineHost.Frame();
		Click("Next");
	}

	// What the user reads on the authorization page the game opened.
	static string PinOnPage(string url) {
		// Only the path and query of the twitter.com URL are kept, and they are sent to the local
		// port. The digits between the first code tags come back, or an empty string if there is
		// no match.
		using (var client = new HttpClient())
			return Regex.Match(client.GetStringAsync("http://127.0.0.1:" + WebStandIn.Port + new Uri(url).PathAndQuery).Result, "<code>(\\d+)</code>").Groups[1].Value;
	}

	[Fact]
	public void LinkingGetsARequestTokenOpensTheAuthorizePageAndTakesOnlyItsPin() {
		StartAutomatch();
		// A wrong consumer secret makes the request-token step fail. The finally block restores
		// the secret even if the click throws.
		Server.ConsumerSecret = "another app";
		try {
			Click("Link With Twitter");
		} finally {
			Server.ConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";
		}
		Assert.Contains("Warning: Error getting Twitter request token.", EngineHost.Log);
		Assert.Empty(EngineHost.OpenedUrls);

		Click("Link With Twitter");
		string url = EngineHost.OpenedUrls.Single();
		Assert.StartsWith("https://api.twitter.com/oauth/authorize?oauth_token=", url);

		// An arbitrary pin is refused: the field stays and no twitter_linked event is sent.
		EnterPin("1234");
		Assert.Contains("Warning: Error getting Twitter access token.", EngineHost.Log);
		Assert.NotNull(EngineHost.Drawn.Find(d => d.Kind.StartsWith("TextField")));
		Assert.Empty(Events("twitter_linked"));

		EnterPin(PinOnPage(url));
		Assert.NotNull(TestHost.Drawn("Tweeting as way_player."));
		Assert.Equal("way_player", PlayerPrefs.GetString("TwitterUserScreenName"));
		Assert.Equal("1001", PlayerPrefs.GetString("TwitterUserID"));
		// The saved access token starts with the user id and a dash, e.g. "1001-".
		Assert.StartsWith("1001-", PlayerPrefs.GetString("TwitterUserToken"));
		Assert.Single(Events("twitter_linked"));
	}

	[Fact]
	public void SavedAccountTweetsTheTextOrShowsAnErrorAndUnlinks() {
		StartAutomatch();
		Click("Link With Twitter");
		string url = EngineHost.OpenedUrls.Single();
		EnterPin(PinOnPage(url));

		// the account is loaded from PlayerPrefs when the screen starts again
		EngineHost.LoadScene(Scenes.Automatch);
		EngineHost.Frames(2);
		Assert.NotNull(TestHost.Drawn("Tweeting as way_player."));
		DrawnItem area = EngineHost.Drawn.Find(d => d.Kind.StartsWith("TextArea"));
		TestHost.Click(area.Rect.x + 5, area.Rect.y + 5);
		// The typed text includes a non-ASCII letter and an ampersand, and the exact string must
		// reach the server.
		EngineHost.Type(" \u00e9 & more");
		EngineHost.Frame();
		Click("Post Tweet!");
		Assert.NotNull(TestHost.Drawn("Tweet Posted!"));
		// The lock guards Tweets while its last entry is read.
		lock (Server) Assert.Equal("Looking for a partner to play WAY with! \u00e9 & more", Server.Tweets.Last());
		Assert.Single(Events("tweet_sent"));

		Click("Un-Link Twitter");
		Assert.NotNull(TestHost.Drawn("Link With Twitter"));
		Assert.False(PlayerPrefs.HasKey("TwitterUserToken"));

		// a token the service doesn't know
		PlayerPrefs.SetString("TwitterUserScreenName", "way_player");
		// The query is "?oauth_token=X", so splitting on '=' yields X, a request token that is not
		// an access token.
		PlayerPrefs.SetString("TwitterUserToken", new Uri(url).Query.Split('=')[1]);
		EngineHost.LoadScene(Scenes.Automatch);
		EngineHost.Frames(2);
		Click("Post Tweet!");
		Assert.NotNull(TestHost.Drawn("Error :-("));
		// The count stays at one, so the failed post sent no tweet_sent event.
		Assert.Single(Events("tweet_sent"));
	}

	class Thrower : MonoBehaviour
	{
		void Update() {
			// Disabling the component stops Unity from calling Update again, so the exception is
			// thrown only once.
			enabled = false;
			throw new InvalidOperationException("broken \"part\"");
		}
	}

	[Fact]
	public void ErrorsAndExceptionsAreReportedWithMessageStackAndTypeOthersNot() {
		TestHost.Start();
		TestHost.Click(400, 300);
		Assert.NotNull(GameObject.Find("Error Reporter"));
		Debug.Log("a message");
		Debug.LogWarning("a warning");
		Debug.LogError("an error ü");
		new GameObject("Thrower").AddComponent<Thrower>();
		EngineHost.Frames(2);

		// Ordinal order puts "Error" before "Exception". Plain logs and warnings add no error
		// events, hence exactly two.
		TrackedEvent[] errors = Events("error").OrderBy(e => Prop(e, "log_type")).ToArray();
		Assert.Equal(2, errors.Length);
		Assert.Equal("an error ü", Prop(errors[0], "message"));
		Assert.Equal("Error", Prop(errors[0], "log_type"));
		// LogError was called from this test method, so the test's name appears in its stack
		// trace.
		Assert.Contains("ErrorsAndExceptionsAreReported", Prop(errors[0], "stack_trace"));
		Assert.Equal("InvalidOperationException: broken \"part\"", Prop(errors[1], "message"));
		Assert.Equal("Exception", Prop(errors[1], "log_type"));
		Assert.Contains("Thrower.Update", Prop(errors[1], "stack_trace"));
	}
}
