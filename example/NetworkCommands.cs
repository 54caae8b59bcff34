// Host commands that play the other machine on the network: another game listed on the master
// server, a player joining or leaving, RPCs and state from the partner; and what this side sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class NetworkCommands
{
	/// <summary>
	/// Index into EngineHost.NetSent of the next message Status has not yet looked at. It is set
	/// back to 0 when the list has become shorter than it, so printing then starts again from the
	/// first message.
	/// </summary>
	static int _shown;

	static string GameType { get { return Scenes.GameTypeName + " 1.3"; } }

	[Command("list", "list NAME [COMMENT] [full] [refuses]: another game is listed on the master server")]
	static void List(string[] a) {
		// The words "full" and "refuses" may stand anywhere among the arguments and are removed
		// before the rest are read. The first remaining word is the name and the optional second
		// is the comment, so `list Cave full` lists "Cave" with an empty comment and passes 2
		// instead of 1. With no name left, words[0] throws, and Main prints that as an error.
		bool full = a.Contains("full"), refuses = a.Contains("refuses");
		string[] words = a.Where(w => w != "full" && w != "refuses").ToArray();
		HostData game = EngineHost.ListGame(GameType, words[0], words.Length > 1 ? words[1] : "", full ? 2 : 1, 2, null, 25004, refuses);
		Console.WriteLine("listed " + game);
		Program.Step(1);
	}

	[Command("join", "a player joins our server")]
	static void Join(string[] a) {
		// A null result is the case where nobody can join, and it gets its own message.
		NetworkPlayer? p = EngineHost.PlayerJoins();
		Console.WriteLine(p.HasValue ? "player " + p.Value + " joins" : "nobody can join: we are no server, or it is full");
		Program.Step(1);
	}

	[Command("leave", "the partner leaves (a player leaves our server, or the server drops us)")]
	static void Leave(string[] a) {
		EngineHost.PartnerLeaves();
		Program.Step(1);
	}

	[Command("drop", "our connection to the server is lost")]
	static void Drop(string[] a) {
		EngineHost.DropClient(true);
		Program.Step(1);
	}

	[Command("rpc", "rpc VIEW NAME [ARG...]: the partner calls an RPC on a view (object name or view id; args: 1, 1.5, true, x,y,z, text, newid)")]
	static void Rpc(string[] a) {
		// The first argument picks the view and the second names the RPC. Each remaining word goes
		// through Value, so "1,2,3" arrives as a Vector3.
		EngineHost.DeliverRpc(View(a[0]), a[1], a.Skip(2).Select(Value).ToArray());
		Program.Step(1);
	}

	[Command("state", "state VIEW [VALUE...]: the partner's state for a view it owns (values as for rpc)")]
	static void State(string[] a) {
		EngineHost.DeliverState(View(a[0]), a.Skip(1).Select(Value).ToArray());
		Program.Step(1);
	}

	[Command("clock", "clock T: the server tells its time T (to the level's NetworkTime)")]
	static void ServerTime(string[] a) {
		NetworkTime time = (NetworkTime)UnityEngine.Object.FindObjectOfType(typeof(NetworkTime));
		if (time == null) { Console.WriteLine("no NetworkTime in this scene"); return; }
		// The time is printed only after a frame has run following the delivery.
		EngineHost.DeliverRpc(time.networkView.viewID, "SetServerTimeRPC", Value(a[0]));
		Program.Step(1);
		Console.WriteLine("server time here: " + time.ServerTime.ToString("F2", CultureInfo.InvariantCulture));
	}

	[Command("spawn", "the partner's game spawns its character at its spawn point (its Network.Instantiate)")]
	static void Spawn(string[] a) {
		if (GameLogic.Current == null) { Console.WriteLine("no level is loaded"); return; }
		WhichCharacter which = GameLogic.Current.GetRemoteCharacter();
		// Of the remote character's spawn points that are not editor spawns, the one with the
		// highest Priority wins. With none, the character is placed at the origin.
		SpawnPoint best = ((SpawnPoint[])UnityEngine.Object.FindObjectsOfType(typeof(SpawnPoint)))
			.Where(s => s.Character == which && !s.IsEditorSpawn).OrderByDescending(s => s.Priority).FirstOrDefault();
		EngineHost.RemoteInstantiate(Scenes.CharacterPrefab(which), best != null ? best.transform.position : Vector3.zero, Quaternion.identity);
		Program.Step(1);
	}

	[Command("views", "list the network views: object, id, owner")]
	static void Views(string[] a) {
		foreach (NetworkView v in UnityEngine.Object.FindObjectsOfType(typeof(NetworkView)))
			Console.WriteLine("  " + v.name + ": " + v.viewID + (v.isMine ? ", mine" : "") + ", group " + v.group);
	}

	[Command("sent", "sent [all]: what we sent to the partner (all: with the state updates)")]
	static void Sent(string[] a) {
		// State updates are left out unless "all" appears among the arguments.
		foreach (NetMessage m in EngineHost.NetSent.Where(m => a.Contains("all") || m.Kind != "State")) Console.WriteLine("  " + m);
	}

	static NetworkViewID View(string nameOrId) {
		int id;
		// The first view whose name equals the word, or whose viewID hash equals it read as a
		// number, is taken. With no match the ArgumentException reaches Main, which prints it as
		// an error.
		foreach (NetworkView v in UnityEngine.Object.FindObjectsOfType(typeof(NetworkView)))
			if (v.name == nameOrId || int.TryParse(nameOrId, out id) && v.viewID.GetHashCode() == id) return v.viewID;
		throw new ArgumentException("no network view \"" + nameOrId + "\" (see `views`)");
	}

	/// <summary>
	/// Checks in this order: "newid", then int, then float, then bool (case-insensitive), then
	/// three comma-separated floats, otherwise the text itself. So "1" becomes int 1, "1.5" a
	/// float, "true" a bool, "1,2,3" a Vector3 and "1,2" stays a string. Invariant culture keeps
	/// "." as the decimal mark.
	/// </summary>
	static object Value(string s) {
		int i; float f; bool b;
		if (s == "newid") return EngineHost.PeerViewID();
		if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
		if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
		if (bool.TryParse(s, out b)) return b;
		string[] parts = s.Split(',');
		float[] xyz = new float[3];
		if (parts.Length == 3 && parts.Select((p, k) => float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out xyz[k])).All(ok => ok))
			return new Vector3(xyz[0], xyz[1], xyz[2]);
		return s;
	}

	/// The network state, and what we sent since the last print (state updates left out).
	public static IEnumerable<string> Status() {
		string state = Network.isServer ? "server, " + EngineHost.Connections.Length + " player(s) connected"
			: Network.isClient ? "client" : "offline";
		HostData ours = EngineHost.OurListedGame;
		if (ours != null) state += "; listed as " + ours;
		if (!Network.isMessageQueueRunning) state += "; message queue paused";
		yield return "network: " + state;
		List<NetMessage> sent = EngineHost.NetSent;
		if (_shown > sent.Count) _shown = 0;
		// This is an iterator, so _shown advances only as the caller enumerates. It moves past
		// State messages as well, which means each message is considered once.
		for (; _shown < sent.Count; _shown++)
			if (sent[_shown].Kind != "State") yield return "sent #" + _shown + ": " + sent[_shown];
	}
}
