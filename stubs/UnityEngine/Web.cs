// Stand-in for the engine's WWW (UnityEngine): web requests. See shared/ENGINE.md for the setting
// that sends every request to the stand-in web server on this machine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class WWW : IAwaitable
	{
		public WWW(string url) { this.url = url; error = "no network in the stand-in"; isDone = true; }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url) { }
		internal static void ResetState() { }
		public string url { get; private set; }
		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }
		bool IAwaitable.Done { get { return isDone; } }
	}
}
