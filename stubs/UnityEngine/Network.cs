// Stand-in for the engine's networking (UnityEngine): Network, NetworkView, RPCs, state
// serialization and the master server, all in one process. There is no real network: the other
// machine is played by the host (EngineHost, at the end of this file): it lists games on the
// master server, joins or leaves, delivers RPCs and state, and reads what this side sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public struct NetworkPlayer
	{
		internal int _id;
		internal NetworkPlayer(int id) { _id = id; }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a._id == b._id; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a._id != b._id; }
		public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o)._id == _id; }
		public override int GetHashCode() { return _id; }
		public override string ToString() { return _id.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int _id;
		internal NetworkPlayer _owner;
		internal NetworkViewID(int id, NetworkPlayer owner) { _id = id; _owner = owner; }
		public static NetworkViewID unassigned { get { return new NetworkViewID(); } }
		public NetworkPlayer owner { get { return _owner; } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a._id == b._id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a._id != b._id; }
		public override bool Equals(object o) { return o is NetworkViewID && ((NetworkViewID)o)._id == _id; }
		public override int GetHashCode() { return _id; }
		public override string ToString() { return "ViewID " + _id + " (owner " + _owner + ")"; }
	}

	public struct NetworkMessageInfo
	{
	}

	public enum RPCMode { Others = 1, All = 2 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkConnectionError {
		NoError = 0, ConnectionFailed = 15, AlreadyConnectedToAnotherServer = 16,
		TooManyConnectedPlayers = 18
	}

	public sealed class BitStream
	{
		internal List<object> _values = new List<object>();
		int _read;
		internal BitStream(bool reading) { isReading = reading; }
		public bool isReading { get; private set; }
		void Serialize<T>(ref T value) {
			if (isReading) { if (_read < _values.Count) value = (T)Network.Convert(_values[_read++], typeof(T)); }
			else _values.Add(value);
		}
		public void Serialize(ref bool value) { Serialize<bool>(ref value); }
		public void Serialize(ref float value) { Serialize<float>(ref value); }
		public void Serialize(ref Vector3 value) { Serialize<Vector3>(ref value); }
	}

	public sealed class HostData
	{
		internal bool _refuses;
		public string gameType { get; set; }
		public string gameName { get; set; }
		public int connectedPlayers { get; set; }
		public int playerLimit { get; set; }
		public string comment { get; set; }
		public string[] ip { get; set; }
		public int port { get; set; }
		internal HostData Copy() { return (HostData)MemberwiseClone(); }
		public override string ToString() {
			return "\"" + gameName + "\" (" + gameType + ", " + comment + ") " + connectedPlayers + "/" + playerLimit + " at " + string.Join(",", ip ?? new string[0]) + ":" + port;
		}
	}

	public sealed class NetworkView : Behaviour
	{
		// Views placed in a scene get a scene view id (owned by the server) when first woken.
		[NonSerialized] bool _inScene = Engine.Building;
		public NetworkViewID viewID { get; set; }
		public int group { get; set; }
		public bool isMine { get { return viewID._owner == Network.player; } }
		internal override void OnStandInEnable() {
			if (_inScene && viewID == NetworkViewID.unassigned) viewID = new NetworkViewID(++Network._nextSceneId, new NetworkPlayer(0));
			_inScene = false;
		}
		public void RPC(string name, RPCMode mode, params object[] args) { Network.SendRpc(this, name, mode, args); }
		// Runs the RPC on the first component of this object that has the method.
		internal void Deliver(string name, object[] args) {
			foreach (Component c in _gameObject._components.ToArray()) {
				System.Reflection.MethodInfo m = Engine.FindMethod(c.GetType(), name);
				if (m == null || !(c is MonoBehaviour)) continue;
				System.Reflection.ParameterInfo[] ps = m.GetParameters();
				object[] converted = args.Select((a, i) => i < ps.Length ? Network.Convert(a, ps[i].ParameterType) : a).ToArray();
				Engine.Call(c, name, converted);
				return;
			}
			Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + _gameObject.name + "'");
		}
		// Calls OnSerializeNetworkView on the object's scripts in order, writing or reading one stream.
		internal void Serialize(BitStream stream) {
			var info = new NetworkMessageInfo();
			foreach (Component c in _gameObject._components.ToArray())
				if (!c._destroyed && c._awoken) Engine.Call(c, "OnSerializeNetworkView", stream, info);
		}
		public static NetworkView Find(NetworkViewID viewID) {
			return Engine.LiveObjects().OfType<NetworkView>().FirstOrDefault(v => v.viewID == viewID);
		}
	}

	/// What this side sent to its peers (or buffered for later ones), for the host to read.
	public sealed class NetMessage
	{
		public string Kind;             // "RPC", "Instantiate", "Destroy", "State"
		public NetworkViewID View;
		public string Name;             // RPC name, or the instantiated prefab's name
		public object[] Args = new object[0];
		public RPCMode Mode;
		public int Group, LevelPrefix;
		public NetworkPlayer Sender;
		public NetworkPlayer? To;       // one player (buffered messages replayed to a new player), else every peer
		public override string ToString() {
			string args = string.Join(", ", Args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)));
			string body = Kind == "RPC" ? Name + "(" + args + ") " + Mode : Kind == "Instantiate" ? Name + " at " + Args[0] : "(" + args + ")";
			return Kind + " " + body + " [view " + View._id + ", group " + Group + ", prefix " + LevelPrefix + (To.HasValue ? ", to player " + To.Value : "") + "]";
		}
	}

	public sealed class Network
	{
		// How often owned views are serialized (the engine's default send rate).
		internal const float SendRate = 15;
		internal static int _nextSceneId;
		static int _nextViewId, _nextPlayer, _levelPrefix, _port;
		static float _lastSend;
		static readonly HashSet<int> _sendingOff = new HashSet<int>();
		internal static readonly List<NetMessage> Sent = new List<NetMessage>(), Buffered = new List<NetMessage>();
		// Messages from the other machine, run in order by Tick while the queue runs.
		sealed class Incoming { public int Prefix = -1, Frame; public System.Action Run; }
		static readonly List<Incoming> _inbox = new List<Incoming>();
		internal static HostData Joined;   // the listed game this client is connected to

		internal static bool IsConnected { get { return isServer || isClient; } }
		static bool HasPeers { get { return isClient || isServer && connections.Length > 0; } }
		public static bool isServer { get; internal set; }
		public static bool isClient { get; internal set; }
		public static NetworkPlayer player { get; internal set; }
		internal static NetworkPlayer[] connections = new NetworkPlayer[0];
		public static bool isMessageQueueRunning { get; set; } = true;
		public static int maxConnections { get; set; }
		internal static int levelPrefix { get { return _levelPrefix; } }

		internal static void ResetState() {
			isServer = isClient = false; player = new NetworkPlayer(0); connections = new NetworkPlayer[0];
			isMessageQueueRunning = true; maxConnections = 0; _nextViewId = _nextSceneId = _levelPrefix = _port = 0; _nextPlayer = 1;
			_lastSend = float.MinValue; _sendingOff.Clear(); Sent.Clear(); Buffered.Clear(); _inbox.Clear(); Joined = null;
			EngineHost.PeerLevelPrefix = null;
			MasterServer.ResetState();
		}

		internal static object Convert(object value, Type type) {
			if (value == null || type.IsInstanceOfType(value) || !(value is IConvertible) || !typeof(IConvertible).IsAssignableFrom(type)) return value;
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		// Messages from the other machine wait here; connection results wait for the next frame.
		internal static void Enqueue(System.Action run, bool prefixed, int frame = 0) {
			_inbox.Add(new Incoming { Run = run, Prefix = prefixed ? EngineHost.PeerLevelPrefix ?? _levelPrefix : -1, Frame = frame });
		}

		// Sends a connection message to every script in the scene.
		internal static void Notify(string message, params object[] args) {
			foreach (GameObject go in Engine.LiveGameObjects())
				foreach (Component c in go._components.ToArray())
					if (c._awoken && !c._destroyed && go.IsLiveActive) Engine.Call(c, message, args);
		}

		internal static void Tick() {
			while (_inbox.Count > 0 && isMessageQueueRunning && _inbox[0].Frame <= Time.frameCount) {
				Incoming m = _inbox[0];
				_inbox.RemoveAt(0);
				// Messages sent before a level load carry the old prefix and are dropped after it.
				if (m.Prefix < 0 || m.Prefix == _levelPrefix) m.Run();
			}
			if (HasPeers && Time.time >= _lastSend + 1 / SendRate - 1e-4f) {
				_lastSend = Time.time;
				foreach (NetworkView v in Engine.LiveObjects().OfType<NetworkView>().ToList()) {
					if (!v.isMine || v.gameObject.GetComponent<NetworkView>() != v) continue;
					BitStream stream = new BitStream(false);
					v.Serialize(stream);
					if (stream._values.Count > 0) Send(new NetMessage { Kind = "State", View = v.viewID, Args = stream._values.ToArray(), Group = v.group });
				}
			}
		}

		// Records what goes to the peers, unless sending is off for the group or nobody is there.
		static void Send(NetMessage m, bool buffered = false) {
			if (!IsConnected) return;
			m.Sender = player;
			m.LevelPrefix = _levelPrefix;
			if (buffered) Buffered.Add(m);
			if (HasPeers && !_sendingOff.Contains(m.Group)) Sent.Add(m);
		}

		internal static void SendRpc(NetworkView view, string name, RPCMode mode, object[] args) {
			Send(new NetMessage { Kind = "RPC", View = view.viewID, Name = name, Args = args, Mode = mode, Group = view.group });
			if (mode == RPCMode.All) view.Deliver(name, args);
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
			if (IsConnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			maxConnections = connections; isServer = true; player = new NetworkPlayer(0); _port = listenPort;
			Network.connections = new NetworkPlayer[0];
			return NetworkConnectionError.NoError;
		}
		public static bool HavePublicAddress() { return false; }

		// Reaches only a game listed on the master server; the answer comes next frame.
		public static NetworkConnectionError Connect(string IP, int remotePort) {
			return Connect(MasterServer.Games.FirstOrDefault(g => g.ip != null && g.ip.Contains(IP) && g.port == remotePort), IP + ":" + remotePort);
		}
		public static NetworkConnectionError Connect(HostData hostData) {
			return Connect(MasterServer.Games.FirstOrDefault(g => g.gameName == hostData.gameName && g.port == hostData.port), hostData.gameName);
		}
		static NetworkConnectionError Connect(HostData game, string target) {
			if (IsConnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			Enqueue(() => {
				NetworkConnectionError error = game == null || game._refuses || !MasterServer.Games.Contains(game) ? NetworkConnectionError.ConnectionFailed
					: game.connectedPlayers >= game.playerLimit ? NetworkConnectionError.TooManyConnectedPlayers : NetworkConnectionError.NoError;
				if (error != NetworkConnectionError.NoError || IsConnected) {
					Debug.Log("Failed to connect to " + target + ": " + error);
					Notify("OnFailedToConnect", error);
					return;
				}
				Joined = game;
				player = new NetworkPlayer(game.connectedPlayers);
				game.connectedPlayers++;
				isClient = true;
				connections = new[] { new NetworkPlayer(0) };
				Notify("OnConnectedToServer");
			}, false, Time.frameCount + 1);
			return NetworkConnectionError.NoError;
		}

		// Ends the session: peers are told, and this side gets OnDisconnectedFromServer.
		public static void Disconnect() {
			if (!IsConnected) return;
			foreach (NetworkPlayer p in connections) Sent.Add(new NetMessage { Kind = "Disconnect", Sender = player, To = p, LevelPrefix = _levelPrefix });
			EndSession();
			Enqueue(() => Notify("OnDisconnectedFromServer", NetworkDisconnection.Disconnected), false);
		}
		internal static void EndSession() {
			if (Joined != null) Joined.connectedPlayers--;
			Joined = null;
			isServer = isClient = false; connections = new NetworkPlayer[0];
			Buffered.Clear(); _inbox.Clear(); MasterServer.Ours = null;
		}

		public static NetworkViewID AllocateViewID() { return new NetworkViewID((player._id + 1) * 100000 + ++_nextViewId, player); }

		// The copy's views get ids owned by this player; the peers are told to make the same copy.
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) {
			Object obj = Object.Instantiate(prefab, position, rotation);
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			NetworkView[] views = go.GetComponentsInChildren<NetworkView>();
			foreach (NetworkView v in views) { v.viewID = AllocateViewID(); v.group = group; }
			Send(new NetMessage { Kind = "Instantiate", Name = prefab.name, View = views.Length > 0 ? views[0].viewID : NetworkViewID.unassigned,
				Args = new object[] { position, rotation }, Group = group }, true);
			return obj;
		}
		public static void Destroy(GameObject gameObject) {
			NetworkView v = gameObject.GetComponent<NetworkView>();
			if (v != null) Send(new NetMessage { Kind = "Destroy", View = v.viewID, Group = v.group });
			Object.Destroy(gameObject);
		}
		// Forgets the buffered RPCs (and instantiations) a player sent, so later players don't get them.
		public static void RemoveRPCs(NetworkPlayer playerToRemove) { Buffered.RemoveAll(m => m.Sender == playerToRemove); }
		public static void SetLevelPrefix(int prefix) { _levelPrefix = prefix; }
		public static void SetSendingEnabled(int group, bool enabled) { if (enabled) _sendingOff.Remove(group); else _sendingOff.Add(group); }

		internal static int Port { get { return _port; } }
		internal static NetworkPlayer NextPlayer() { return new NetworkPlayer(_nextPlayer++); }
		internal static int NextPeerViewId() { return ++_nextViewId; }
	}

	public sealed class MasterServer
	{
		internal static readonly List<HostData> Games = new List<HostData>();   // other machines' games
		internal static HostData Ours;                                          // this server's game
		static HostData[] _list = new HostData[0];
		internal static void ResetState() { Games.Clear(); Ours = null; _list = new HostData[0]; }

		// Every registered game, this server's with its current player count.
		internal static IEnumerable<HostData> All() {
			if (Ours != null) {
				Ours.connectedPlayers = 1 + Network.connections.Length;
				Ours.playerLimit = Network.maxConnections + 1;
				yield return Ours;
			}
			foreach (HostData g in Games) yield return g;
		}
		public static void RequestHostList(string gameTypeName) { _list = All().Where(g => g.gameType == gameTypeName).Select(g => g.Copy()).ToArray(); }
		public static HostData[] PollHostList() { return _list; }
		public static void RegisterHost(string gameTypeName, string gameName, string comment) {
			if (!Network.isServer) return;
			Ours = new HostData { gameType = gameTypeName, gameName = gameName, comment = comment, ip = new[] { "127.0.0.1" }, port = Network.Port };
		}
		public static void ClearHostList() { _list = new HostData[0]; }
	}

	/// The other machine, played by the host.
	public static partial class EngineHost
	{
		/// The level prefix the peer's messages carry; null: the peer is in step with this side.
		public static int? PeerLevelPrefix;
		/// Everything this side sent to its peers, in order (RPCs, instantiations, destroys, state).
		public static List<NetMessage> NetSent { get { return Network.Sent; } }
		/// What a newly joining player would be sent first.
		public static List<NetMessage> NetBuffered { get { return Network.Buffered; } }
		public static HostData OurListedGame { get { return MasterServer.All().FirstOrDefault(g => g == MasterServer.Ours); } }
		public static NetworkPlayer[] Connections { get { return Network.connections; } }

		/// Another machine lists its game with the master server.
		public static HostData ListGame(string gameType, string gameName, string comment = "", int connectedPlayers = 1, int playerLimit = 2,
				string ip = null, int port = 25004, bool refusesJoin = false) {
			HostData game = new HostData { gameType = gameType, gameName = gameName, comment = comment, connectedPlayers = connectedPlayers,
				playerLimit = playerLimit, ip = new[] { ip ?? "127.0.0." + (MasterServer.Games.Count + 2) }, port = port, _refuses = refusesJoin };
			MasterServer.Games.Add(game);
			return game;
		}

		/// A player connects to this server: null when this is no server or it is full.
		public static NetworkPlayer? PlayerJoins() {
			if (!Network.isServer || Network.connections.Length >= Network.maxConnections) return null;
			NetworkPlayer p = Network.NextPlayer();
			Network.connections = Network.connections.Concat(new[] { p }).ToArray();
			foreach (NetMessage m in Network.Buffered.ToList())
				Network.Sent.Add(new NetMessage { Kind = m.Kind, View = m.View, Name = m.Name, Args = m.Args, Mode = m.Mode, Group = m.Group,
					LevelPrefix = m.LevelPrefix, Sender = m.Sender, To = p });
			Network.Enqueue(() => Network.Notify("OnPlayerConnected", p), false);
			return p;
		}
		/// A player leaves this server.
		public static void PlayerLeaves(NetworkPlayer p) {
			if (!Network.connections.Contains(p)) throw new InvalidOperationException("player " + p + " is not connected");
			Network.connections = Network.connections.Where(c => c != p).ToArray();
			Network.Enqueue(() => Network.Notify("OnPlayerDisconnected", p), false);
		}
		/// The server drops this client.
		public static void DropClient(bool lostConnection = false) {
			if (!Network.isClient) throw new InvalidOperationException("not connected as a client");
			Network.EndSession();
			Network.Enqueue(() => Network.Notify("OnDisconnectedFromServer",
				lostConnection ? NetworkDisconnection.LostConnection : NetworkDisconnection.Disconnected), false);
		}
		/// The partner goes: leaves this server, or drops this client.
		public static void PartnerLeaves() {
			if (Network.isServer && Network.connections.Length > 0) PlayerLeaves(Network.connections[0]);
			else DropClient();
		}

		static NetworkPlayer Peer() {
			if (!Network.isClient && Network.connections.Length == 0) throw new InvalidOperationException("no peer is connected");
			return Network.connections[0];
		}
		/// A view id the peer allocated (owned by the peer).
		public static NetworkViewID PeerViewID() {
			NetworkPlayer p = Peer();
			return new NetworkViewID((p._id + 1) * 100000 + Network.NextPeerViewId(), p);
		}
		/// The peer calls an RPC on a view; it runs here when the message queue gets to it.
		public static void DeliverRpc(NetworkViewID view, string name, params object[] args) {
			Peer();
			Network.Enqueue(() => {
				NetworkView v = NetworkView.Find(view);
				if (v == null) Debug.LogWarning("Could't find network viewID " + view + " for RPC " + name);
				else v.Deliver(name, args);
			}, true);
		}
		/// The peer's state for one of its views, read by the view's OnSerializeNetworkView.
		public static void DeliverState(NetworkViewID view, params object[] values) {
			Peer();
			Network.Enqueue(() => {
				NetworkView v = NetworkView.Find(view);
				if (v == null || v.isMine) return;
				BitStream stream = new BitStream(true);
				stream._values.AddRange(values);
				v.Serialize(stream);
			}, true);
		}
		/// The peer's Network.Instantiate: a copy whose views the peer owns. Returns the first view's id.
		public static NetworkViewID RemoteInstantiate(GameObject prefab, Vector3 position, Quaternion rotation, int group = 0) {
			NetworkPlayer sender = Peer();
			int count = prefab.GetComponentsInChildren<NetworkView>().Length;
			NetworkViewID[] ids = Enumerable.Range(0, count).Select(i => PeerViewID()).ToArray();
			Network.Enqueue(() => {
				GameObject go = (GameObject)Object.Instantiate(prefab, position, rotation);
				NetworkView[] views = go.GetComponentsInChildren<NetworkView>();
				for (int i = 0; i < views.Length && i < ids.Length; i++) { views[i].viewID = ids[i]; views[i].group = group; }
				if (Network.isServer)
					Network.Buffered.Add(new NetMessage { Kind = "Instantiate", Name = prefab.name, View = ids.FirstOrDefault(), Args = new object[] { position, rotation },
						Group = group, Sender = sender, LevelPrefix = Network.levelPrefix });
			}, true);
			return ids.FirstOrDefault();
		}
	}
}
