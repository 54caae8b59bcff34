// Stand-in web server's start (not the real services): serves WebServices on 127.0.0.1 until stopped.
//   dotnet run --project stubs/WebServices -- [--port N] [--version "1.4\nhttp://..."] [--twitter-user NAME]
// --version gives the content of /wayversion.txt (\n between lines); start the game with
// WEB_STANDIN_PORT=N so that its requests come here.
using System;
using System.Threading;

internal static class Program
{
	static void Main(string[] args) {
		var server = new WebServices();
		int port = 8780;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
			else if (args[i] == "--version") server.VersionFile = args[i + 1].Replace("\\n", "\n");
			else if (args[i] == "--twitter-user") server.ScreenName = args[i + 1];
		}
		port = server.Start(port);
		Console.WriteLine("Stand-in web services on http://127.0.0.1:" + port + "/ (start the game with WEB_STANDIN_PORT=" + port + ")");
		Console.WriteLine("version file: " + server.VersionFile.Replace("\n", "\\n"));
		Thread.Sleep(Timeout.Infinite);
	}
}
