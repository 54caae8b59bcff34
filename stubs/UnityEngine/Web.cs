// Stand-in for the engine's WWW (UnityEngine): web requests.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// A real HTTP request (GET, or POST when there is data), started when made and completing in the
	/// background. When the environment variable WEB_STANDIN_PORT is set, every request goes to the
	/// stand-in web server (stubs/WebServices) on 127.0.0.1 at that port instead, keeping path and query.
	public sealed class WWW : IAwaitable
	{
		public const string StandInPortVariable = "WEB_STANDIN_PORT";
		static readonly HttpClient _client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };
		static readonly List<Task> _pending = new List<Task>();
		readonly Task _task;
		string _text, _error;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Target(url));
			if (postData != null) {
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (var h in headers)
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) {
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
			_task = Send(request);
			lock (_pending) { _pending.RemoveAll(t => t.IsCompleted); _pending.Add(_task); }
		}

		static Uri Target(string url) {
			Uri uri = new Uri(url);
			string port = Environment.GetEnvironmentVariable(StandInPortVariable);
			return string.IsNullOrEmpty(port) ? uri : new Uri("http://127.0.0.1:" + int.Parse(port) + uri.PathAndQuery);
		}

		async Task Send(HttpRequestMessage request) {
			try {
				using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false)) {
					_text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					_error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				_text = "";
				_error = e.Message;
			}
		}

		/// Waits for every request in flight (the host's frames are not paced in real time).
		internal static void WaitAll() {
			Task[] tasks;
			lock (_pending) { tasks = _pending.ToArray(); _pending.Clear(); }
			Task.WaitAll(tasks);
		}

		internal static void ResetState() { WaitAll(); }
		public string url { get; private set; }
		public string text { get { return isDone ? _text : null; } }
		public string error { get { return isDone ? _error : null; } }
		public bool isDone { get { return _task.IsCompleted; } }
		// The stand-in's frames take no real time, so a coroutine waiting on a request holds its frame
		// until the answer is in (at most the timeout), as if it came within that frame.
		bool IAwaitable.Done { get { _task.Wait(); return true; } }
	}

	public static partial class EngineHost
	{
		/// Waits until every web request made so far has its answer.
		public static void FinishWebRequests() { WWW.WaitAll(); }
	}
}
