// Stand-in for the engine's networking (UnityEngine): Network, NetworkView, RPCs, state
// serialization and the master server, all in one process. There is no real network: the other
// machine is played by the host (EngineHost).
using System;
using System.Collections.Generic;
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
		public NetworkPlayer sender { get; internal set; }
		public double timestamp { get; internal set; }
	}

	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkConnectionError { NoError = 0, CreateSocketOrThreadFailure = -2, ConnectionFailed = 15, AlreadyConnectedToAnotherServer = 16 }

	public sealed class BitStream
	{
		internal List<object> _values = new List<object>();
		int _read;
		internal BitStream(bool reading) { isReading = reading; }
		public bool isReading { get; private set; }
		public bool isWriting { get { return !isReading; } }
		void Serialize<T>(ref T value) {
			if (isReading) { if (_read < _values.Count) value = (T)_values[_read++]; }
			else _values.Add(value);
		}
		public void Serialize(ref bool value) { Serialize<bool>(ref value); }
		public void Serialize(ref int value) { Serialize<int>(ref value); }
		public void Serialize(ref float value) { Serialize<float>(ref value); }
		public void Serialize(ref Vector3 value) { Serialize<Vector3>(ref value); }
		public void Serialize(ref Quaternion value) { Serialize<Quaternion>(ref value); }
	}

	public sealed class HostData
	{
		public string gameType { get; set; }
		public string gameName { get; set; }
		public int connectedPlayers { get; set; }
		public int playerLimit { get; set; }
		public string comment { get; set; }
		public string[] ip { get; set; }
		public int port { get; set; }
	}

	public sealed class NetworkView : Behaviour
	{
		public NetworkViewID viewID { get; set; }
		public int group { get; set; }
		public bool isMine { get { return viewID._owner == Network.player; } }
		public void RPC(string name, RPCMode mode, params object[] args) {
			Network.SentRpcs.Add(name + "(" + string.Join(", ", args) + ") " + mode);
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer) || !Network.IsConnected)
				if (mode != RPCMode.Others && mode != RPCMode.OthersBuffered) Deliver(name, args);
		}
		// Runs the RPC on the first component of this object that has the method.
		internal void Deliver(string name, object[] args) {
			foreach (Component c in _gameObject._components.ToArray())
				if (Engine.FindMethod(c.GetType(), name) != null && c is MonoBehaviour) { Engine.Call(c, name, args); return; }
		}
		public static NetworkView Find(NetworkViewID viewID) {
			return Engine.LiveObjects().OfType<NetworkView>().FirstOrDefault(v => v.viewID == viewID);
		}
	}

	public sealed class Network
	{
		internal static List<string> SentRpcs = new List<string>();
		static int _nextViewId = 1;
		internal static bool IsConnected { get { return isServer || isClient; } }
		public static bool isServer { get; internal set; }
		public static bool isClient { get; internal set; }
		public static NetworkPlayer player { get; internal set; }
		public static NetworkPlayer[] connections { get; internal set; } = new NetworkPlayer[0];
		public static bool isMessageQueueRunning { get; set; } = true;
		public static int maxConnections { get; set; }

		internal static void ResetState() {
			isServer = isClient = false; player = new NetworkPlayer(0); connections = new NetworkPlayer[0];
			isMessageQueueRunning = true; maxConnections = 0; _nextViewId = 1; SentRpcs.Clear();
		}
		internal static void Tick() { }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
			maxConnections = connections; isServer = true; player = new NetworkPlayer(0);
			return NetworkConnectionError.NoError;
		}
		public static bool HavePublicAddress() { return false; }
		public static NetworkConnectionError Connect(string IP, int remotePort) { return NetworkConnectionError.ConnectionFailed; }
		public static NetworkConnectionError Connect(HostData hostData) { return NetworkConnectionError.ConnectionFailed; }
		public static void Disconnect() { isServer = isClient = false; }
		public static NetworkViewID AllocateViewID() { return new NetworkViewID { _id = 1000 + _nextViewId++, _owner = player }; }
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) {
			Object obj = Object.Instantiate(prefab, position, rotation);
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			foreach (NetworkView v in go.GetComponentsInChildren<NetworkView>()) { v.viewID = AllocateViewID(); v.group = group; }
			return obj;
		}
		public static void Destroy(GameObject gameObject) { Object.Destroy(gameObject); }
		public static void RemoveRPCs(NetworkPlayer playerToRemove) { }
		public static void SetLevelPrefix(int prefix) { }
		public static void SetSendingEnabled(int group, bool enabled) { }
	}

	public sealed class MasterServer
	{
		public static void RequestHostList(string gameTypeName) { }
		public static HostData[] PollHostList() { return new HostData[0]; }
		public static void RegisterHost(string gameTypeName, string gameName, string comment) { }
		public static void ClearHostList() { }
	}
}
