// Stand-in for the web servers the game's code names (not the real services, which can't be had
// here): one HTTP server on 127.0.0.1 that tells them apart by path. The studio's version file
// (/wayversion.txt), the analytics tracking endpoint (/track: decodes and prints each event) and a
// plain sign-in stand-in for Twitter (OAuth 1.0a request token, an authorize page that shows a PIN,
// access token for that PIN, status update that prints the tweet; bad signatures, unknown tokens
// and wrong PINs are refused).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public sealed class TrackedEvent
{
	public string Name;
	public JsonElement Properties;
}

public sealed class WebServices
{
	// The address the game signs its Twitter requests for (the stand-in answers in its place).
	public const string TwitterBase = "https://api.twitter.com";

	/// The content of /wayversion.txt; null answers 404.
	public string VersionFile = "1.3\nhttp://www.studio.example/download";
	public string ConsumerKey = "YOUR_TWITTER_CONSUMER_KEY", ConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";
	public string ScreenName = "way_player", UserId = "1001";
	public TextWriter Out = Console.Out;
	public readonly List<TrackedEvent> Events = new List<TrackedEvent>();
	public readonly List<string> Tweets = new List<string>();

	// token -> { secret, PIN } of request tokens; token -> secret of access tokens
	readonly Dictionary<string, string[]> _requestTokens = new Dictionary<string, string[]>();
	readonly Dictionary<string, string> _accessTokens = new Dictionary<string, string>();
	HttpListener _listener;

	/// Listens on 127.0.0.1 at the port (0: a free one) and returns the port.
	public int Start(int port) {
		if (port == 0) {
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		_listener = new HttpListener();
		_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		_listener.Start();
		Task.Run(Serve);
		return port;
	}

	async Task Serve() {
		while (_listener.IsListening) {
			HttpListenerContext c = await _listener.GetContextAsync();
			int status = 200;
			string body;
			try {
				lock (this) body = Answer(c.Request, ref status);
			} catch (Exception e) {
				status = 500;
				body = e.Message;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			c.Response.StatusCode = status;
			c.Response.ContentType = body.StartsWith("<") ? "text/html" : "text/plain";
			c.Response.OutputStream.Write(bytes, 0, bytes.Length);
			c.Response.Close();
		}
	}

	string Answer(HttpListenerRequest r, ref int status) {
		string path = r.Url.AbsolutePath;
		if (path == "/wayversion.txt") {
			if (VersionFile != null) return VersionFile;
			status = 404;
			return "not found";
		}
		if (path == "/track" || path == "/track/") return Track(r.QueryString["data"]);
		if (!path.StartsWith("/oauth/") && !path.StartsWith("/1.1/")) {
			status = 404;
			return "not found";
		}
		NameValueCollection form = new NameValueCollection(r.QueryString);
		string posted = new StreamReader(r.InputStream).ReadToEnd();
		foreach (string pair in posted.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
			string[] kv = pair.Split('=', 2);
			form.Add(Unescape(kv[0]), kv.Length > 1 ? Unescape(kv[1]) : "");
		}
		var oauth = new Dictionary<string, string>();
		foreach (Match m in Regex.Matches(r.Headers["Authorization"] ?? "", "(\\w+)=\"([^\"]*)\""))
			oauth[m.Groups[1].Value] = Uri.UnescapeDataString(m.Groups[2].Value);
		string token = oauth.GetValueOrDefault("oauth_token") ?? form["oauth_token"];
		string[] request;
		string secret;
		status = 401;
		if (path == "/oauth/authorize") {
			if (token == null || !_requestTokens.TryGetValue(token, out request)) return "<html><body>Unknown or expired token.</body></html>";
			status = 200;
			return "<html><body>Authorize WAY Game to use your account @" + ScreenName + "? Enter this PIN in the game: <code>" + request[1] + "</code></body></html>";
		}
		if (r.HttpMethod != "POST") return "POST only";
		if (path == "/oauth/request_token") {
			if (!Signed(r, oauth, form, "")) return "bad signature";
			string newToken = RandomNumberGenerator.GetHexString(20, true), pin = RandomNumberGenerator.GetInt32(1000000, 10000000).ToString();
			_requestTokens[newToken] = new[] { RandomNumberGenerator.GetHexString(32, true), pin };
			Out.WriteLine("twitter: request token " + newToken + ", its PIN is on /oauth/authorize?oauth_token=" + newToken);
			status = 200;
			return "oauth_token=" + newToken + "&oauth_token_secret=" + _requestTokens[newToken][0] + "&oauth_callback_confirmed=true";
		}
		if (path == "/oauth/access_token") {
			if (token == null || !_requestTokens.TryGetValue(token, out request)) return "unknown request token";
			// The game signs this one without the request token's secret: the PIN proves the token.
			if (!Signed(r, oauth, form, "")) return "bad signature";
			string verifier = oauth.GetValueOrDefault("oauth_verifier") ?? form["oauth_verifier"];
			if (verifier != request[1]) {
				Out.WriteLine("twitter: wrong PIN \"" + verifier + "\" refused");
				return "wrong PIN";
			}
			_requestTokens.Remove(token);
			string access = UserId + "-" + RandomNumberGenerator.GetHexString(24, true);
			_accessTokens[access] = RandomNumberGenerator.GetHexString(32, true);
			Out.WriteLine("twitter: @" + ScreenName + " linked");
			status = 200;
			return "oauth_token=" + access + "&oauth_token_secret=" + _accessTokens[access] + "&user_id=" + UserId + "&screen_name=" + ScreenName;
		}
		if (path == "/1.1/statuses/update.json") {
			if (token == null || !_accessTokens.TryGetValue(token, out secret)) return "{\"errors\":[{\"message\":\"Invalid or expired token\"}]}";
			if (!Signed(r, oauth, form, secret)) return "{\"errors\":[{\"message\":\"Could not authenticate you\"}]}";
			string text = form["status"] ?? "";
			Tweets.Add(text);
			Out.WriteLine("twitter: @" + ScreenName + " tweets: " + text);
			status = 200;
			return JsonSerializer.Serialize(new Dictionary<string, object> { { "id_str", Tweets.Count.ToString() }, { "text", text } });
		}
		status = 404;
		return "not found";
	}

	// The analytics tracking API: data is base64 of {"event": name, "properties": {...}}; answers 1, or 0 when it can't be read.
	string Track(string data) {
		try {
			JsonElement e = JsonDocument.Parse(Convert.FromBase64String(data ?? "")).RootElement;
			var tracked = new TrackedEvent { Name = e.GetProperty("event").GetString(), Properties = e.GetProperty("properties").Clone() };
			Events.Add(tracked);
			Out.WriteLine("analytics: " + tracked.Name + " " + tracked.Properties.GetRawText());
			return "1";
		} catch (Exception ex) when (ex is FormatException || ex is JsonException || ex is KeyNotFoundException || ex is InvalidOperationException) {
			Out.WriteLine("analytics: unreadable data refused");
			return "0";
		}
	}

	// OAuth 1.0a HMAC-SHA1: the signature over method, address and every parameter but itself.
	bool Signed(HttpListenerRequest r, Dictionary<string, string> oauth, NameValueCollection form, string tokenSecret) {
		var ps = oauth.Where(p => p.Key != "oauth_signature" && p.Key != "realm").Select(p => new KeyValuePair<string, string>(Escape(p.Key), Escape(p.Value))).ToList();
		foreach (string key in form.AllKeys)
			foreach (string value in form.GetValues(key)) ps.Add(new KeyValuePair<string, string>(Escape(key), Escape(value)));
		string normalized = string.Join("&", ps.OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
		string baseString = r.HttpMethod + "&" + Escape(TwitterBase + r.Url.AbsolutePath) + "&" + Escape(normalized);
		using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(Escape(ConsumerSecret) + "&" + Escape(tokenSecret)))) {
			string expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(baseString)));
			return oauth.GetValueOrDefault("oauth_consumer_key") == ConsumerKey && oauth.GetValueOrDefault("oauth_signature") == expected;
		}
	}

	static string Escape(string s) { return Uri.EscapeDataString(s); }
	static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
}
