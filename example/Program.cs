// The host program: does the engine's part. It registers the scenes, starts at level 0 ("Splash
// Screen"), then runs frames and reads plain commands from standard input, printing what each
// screen draws. `help` lists the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// A host command: `name args...` on one line of standard input.
[AttributeUsage(AttributeTargets.Method)]
public sealed class CommandAttribute : Attribute
{
	/// <summary>
	/// Name is the first word typed on a line to call the command; Help is the text `help` prints
	/// after it.
	/// </summary>
	public string Name, Help;
	public CommandAttribute(string name, string help) { Name = name; Help = help; }
}

public static partial class Program
{
	/// <summary>
	/// Maps each command name to its static method, filled in Main by reflection. Every such method
	/// takes a single string[] holding the words after the name.
	/// </summary>
	static readonly Dictionary<string, MethodInfo> _commands = new Dictionary<string, MethodInfo>();
	/// <summary>
	/// The body of the last printed screen without its header line, so that a change in time alone
	/// does not reprint the screen.
	/// </summary>
	static string _lastScreen = "";

	public static int Main(string[] args) {
		EngineHost.Reset();
		EngineHost.DevelopmentBuild = args.Contains("--dev");
		Scenes.RegisterAll();
		// Scans every static method of every type in the assembly, public or not. If two methods
		// use the same command name, the later one found overwrites the earlier.
		foreach (MethodInfo m in typeof(Program).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
			foreach (CommandAttribute c in m.GetCustomAttributes(typeof(CommandAttribute), false)) _commands[c.Name] = m;
		EngineHost.LoadFirstScene();
		Console.WriteLine("Started at \"" + Application.loadedLevelName + "\". Type `help` for commands.");
		Step(1);
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null) {
			string[] words = Split(line);
			if (words.Length == 0) continue;
			MethodInfo m;
			// Names are matched in lower case, so `HELP` works too.
			if (!_commands.TryGetValue(words[0].ToLowerInvariant(), out m)) { Console.WriteLine("unknown command; try `help`"); continue; }
			// An exception thrown inside a command arrives wrapped in TargetInvocationException.
			// Printing its inner message keeps the input loop running.
			try { m.Invoke(null, new object[] { words.Skip(1).ToArray() }); }
			catch (TargetInvocationException e) { Console.WriteLine("error: " + e.InnerException.Message); }
		}
		EngineHost.FinishWebRequests();
		Console.WriteLine(EngineHost.QuitRequested ? "The game quit." : "End of input.");
		return 0;
	}

	/// <summary>
	/// Splits on double quotes: odd-indexed pieces were quoted and stay whole, and even-indexed
	/// pieces are split on spaces and tabs. For example, `click "Play Game" now` gives click, Play
	/// Game, now. An unclosed quote makes the rest of the line one word.
	/// </summary>
	static string[] Split(string line) {
		var words = new List<string>();
		var parts = line.Trim().Split('"');
		for (int i = 0; i < parts.Length; i++) {
			if (i % 2 == 1) words.Add(parts[i]);
			else words.AddRange(parts[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
		}
		return words.ToArray();
	}

	static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// Runs frames, then prints the screen when it changed.
	public static void Step(int frames) {
		for (int i = 0; i < frames && !EngineHost.QuitRequested; i++) {
			// The level is noted before the frame so a load during the frame can be detected.
			string level = Application.loadedLevelName;
			EngineHost.Frame();
			// A level loaded at the end of the last frame has drawn nothing yet: show its first frame.
			if (i == frames - 1 && level != Application.loadedLevelName && !EngineHost.QuitRequested) EngineHost.Frame();
		}
		PrintScreen(false);
	}

	static void PrintScreen(bool always) {
		// The header carries the time and is skipped in the comparison below, so only changes in
		// the drawn items or the status lines cause a reprint.
		var lines = new List<string> { "== " + Application.loadedLevelName + " (t=" + Time.time.ToString("F2", CultureInfo.InvariantCulture) + ")" };
		lines.AddRange(EngineHost.Drawn.Select(d => "  " + d));
		lines.AddRange(ExtraStatus());
		string screen = string.Join("\n", lines.Skip(1));
		if (always || screen != _lastScreen) Console.WriteLine(string.Join("\n", lines));
		_lastScreen = screen;
		// Opened URLs are printed and cleared on every call, whether or not the screen itself was
		// printed.
		foreach (string url in EngineHost.OpenedUrls) Console.WriteLine("opened URL: " + url);
		EngineHost.OpenedUrls.Clear();
	}

	// Lines other parts of the host add under the drawn items (where the characters stand, ...).
	static IEnumerable<string> ExtraStatus() {
		// Any type with a public static parameterless Status returning IEnumerable<string>
		// contributes its lines here.
		return typeof(Program).Assembly.GetTypes()
			.Select(t => t.GetMethod("Status", BindingFlags.Static | BindingFlags.Public, Type.EmptyTypes))
			.Where(m => m != null && m.ReturnType == typeof(IEnumerable<string>))
			.SelectMany(m => (IEnumerable<string>)m.Invoke(null, null));
	}

	/// <summary>
	/// The key name is parsed case-insensitively, so "leftshift" matches LeftShift.
	/// </summary>
	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

	[Command("help", "list the commands")]
	static void Help(string[] a) {
		foreach (var c in _commands.Values.Select(m => (CommandAttribute)m.GetCustomAttributes(typeof(CommandAttribute), false)[0]).OrderBy(c => c.Name))
			Console.WriteLine("  " + c.Name.PadRight(10) + c.Help);
	}
	[Command("frames", "frames N: run N frames (1/60 s each)")]
	static void Frames(string[] a) { Step(a.Length > 0 ? (int)Num(a[0]) : 1); }
	[Command("wait", "wait S: run S seconds of frames")]
	static void Wait(string[] a) { Step((int)Math.Ceiling(Num(a[0]) * 60 - 1e-3)); }
	[Command("screen", "print what the last frame drew")]
	static void Screen(string[] a) { PrintScreen(true); }
	[Command("press", "press KEY [KEY...]: press keys together for one frame (e.g. press LeftShift P)")]
	static void Press(string[] a) {
		foreach (string k in a) EngineHost.Press(Key(k));
		Step(1);
		foreach (string k in a) EngineHost.Release(Key(k));
	}
	[Command("hold", "hold KEY: keep a key held down")]
	static void Hold(string[] a) { foreach (string k in a) EngineHost.Press(Key(k)); Step(1); }
	[Command("release", "release KEY: let a held key go")]
	static void Release(string[] a) { foreach (string k in a) EngineHost.Release(Key(k)); Step(1); }
	[Command("mouse", "mouse X Y: move the mouse to GUI position X,Y (origin top-left)")]
	static void Mouse(string[] a) { EngineHost.Mouse(Num(a[0]), UnityEngine.Screen.height - Num(a[1])); Step(1); }
	[Command("click", "click X Y | click \"TEXT\": left click at a GUI position or on the drawn control with that text")]
	static void Click(string[] a) {
		Vector2 p;
		// The out to p.x only tests whether the first word is a number; p is then set from both
		// words. Otherwise the text picks the last drawn item whose text is exactly equal, or
		// failing that the last one that contains it.
		if (a.Length >= 2 && float.TryParse(a[0], NumberStyles.Float, CultureInfo.InvariantCulture, out p.x)) p = new Vector2(Num(a[0]), Num(a[1]));
		else {
			string text = string.Join(" ", a);
			DrawnItem item = EngineHost.Drawn.LastOrDefault(d => d.Text == text) ?? EngineHost.Drawn.LastOrDefault(d => d.Text != null && d.Text.Contains(text));
			if (item == null) { Console.WriteLine("nothing drawn with text \"" + text + "\""); return; }
			// The click lands at the centre of the item's rectangle.
			p = new Vector2(item.Rect.x + item.Rect.width / 2, item.Rect.y + item.Rect.height / 2);
		}
		EngineHost.Mouse(p.x, UnityEngine.Screen.height - p.y);
		EngineHost.Frame(); // the pointer rests over the control a frame before the button goes down, as a player's does
		EngineHost.MouseButton(0, true);
		Step(1);
		// The button is released and one more frame runs, so the control sees a full press and
		// release.
		EngineHost.MouseButton(0, false);
		Step(1);
	}
	[Command("type", "type TEXT: type text into the focused field (\\b deletes one character)")]
	static void TypeText(string[] a) { EngineHost.Type(string.Join(" ", a).Replace("\\b", "\b")); Step(1); }
	[Command("quit", "stop the host program")]
	static void Quit(string[] a) { Application.Quit(); }
}
