/*
 * Exercises network play with the engine host acting as the other machine: it lists games, accepts
 * or refuses joins, delivers RPCs, instantiations and state to this peer, and records what this
 * peer sends. The tests follow the network menu and automatch from hosting or joining into the
 * level, then check message holding during a load, server time averaging, view ownership and
 * spawning, a partner leaving, RPC ownership and character state. The helpers either host from the
 * menu or join as a client and deliver the server's level-load RPC; Sent reads this peer's newest
 * outgoing message of a given name.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// Network play with the host playing the other machine.
public class NetworkTests
{
	/// <summary>
	/// The game type listed and searched for; games of another type are not shown.
	/// </summary>
	const string GameType = "WAY 1.3";

	static void HostFromMenu() {
		TestHost.Start();
		TestHost.Press(KeyCode.P);
		EngineHost.Frame();
		// P on the start screen opens the network menu, and after a frame to draw it Start hosts.
		TestHost.Click("Start");
	}

	// Joins a listed game; its server then starts the level.
	static void ClientLevel() {
		TestHost.Start();
		// A game is listed there first, so the connection on port 25004 can succeed; an unlisted
		// address fails, as the direct-connect test shows.
		EngineHost.ListGame(GameType, "Host", ip: "127.0.0.2");
		Network.Connect("127.0.0.2", 25004);
		EngineHost.Frame();
		EngineHost.Frame();
		// Delivers the server's load of Level 1 with prefix 1 on the loader's view, after two
		// frames for connecting; three frames carry the load through.
		EngineHost.DeliverRpc(NetworkLevelLoader.Instance.networkView.viewID, "LoadLevelRPC", "Level 1", 1);
		EngineHost.Frames(3);
	}

	/// <summary>
	/// The newest message this peer sent under the name, or null when none was sent.
	/// </summary>
	static NetMessage Sent(string name) { return EngineHost.NetSent.LastOrDefault(m => m.Name == name); }

	[Fact]
	public void NetworkMenuHostsAGameAndAJoiningPlayerStartsTheLevelOnBoth() {
		HostFromMenu();
		Assert.True(Network.isServer);
		HostData ours = EngineHost.OurListedGame;
		// The listing carries the type, the default name and the level as its comment.
		Assert.Equal(new[] { GameType, "My Game", "Level 1" }, new[] { ours.gameType, ours.gameName, ours.comment });
		EngineHost.Frame();
		Assert.NotNull(TestHost.Drawn("Started server.\nWaiting for client to connect."));

		EngineHost.PlayerJoins();
		// A joining player makes the server load the level and send LoadLevelRPC with the name and
		// prefix 1.
		EngineHost.Frames(3);
		Assert.Equal("Level 1", Application.loadedLevelName);
		Assert.Equal(new object[] { "Level 1", 1 }, Sent("LoadLevelRPC").Args);
		// the level closes the game: nobody else can join
		Assert.Null(EngineHost.PlayerJoins());
		// The listing's limit drops to 1 player.
		Assert.Equal(1, EngineHost.OurListedGame.playerLimit);
	}

	[Fact]
	public void NetworkMenuListsGamesConnectsAndLeaves() {
		TestHost.Start();
		TestHost.Press(KeyCode.P);
		EngineHost.Frames(2);
		Assert.NotNull(TestHost.Drawn("(no hosts found)"));
		HostData bob = EngineHost.ListGame(GameType, "Bob", "level one");
		EngineHost.ListGame(GameType, "Ann", "level two", 2, 2);
		EngineHost.ListGame("Other 1.3", "Eve");
		// Refresh reads the list: an open game of our type is a button, a full one shows only as
		// its comment marked full, and other types are left out.
		TestHost.Click("Refresh List");
		Assert.Equal("Button", TestHost.Drawn("Bob").Kind);
		Assert.NotNull(TestHost.Drawn("level two(full)"));
		Assert.Null(TestHost.Drawn("Ann"));
		Assert.Null(TestHost.Drawn("Eve"));

		TestHost.Click("Bob");
		Assert.True(Network.isClient);
		// Clicking the game connects as a client and raises its player count from 1 to 2.
		Assert.Equal(2, bob.connectedPlayers);
		Assert.NotNull(TestHost.Drawn("Connected to server.\nWaiting for server to start game."));
		// Escape disconnects, drops the count back to 1 and returns to scene 0.
		TestHost.Press(KeyCode.Escape);
		EngineHost.Frame();
		Assert.False(Network.isClient);
		Assert.Equal(1, bob.connectedPlayers);
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void DirectConnectAddressIsSavedAndReachesOnlyAListedGame() {
		TestHost.Start();
		TestHost.Press(KeyCode.P);
		EngineHost.Frames(2);
		// The last text field drawn; a click 5 pixels inside focuses it before typing.
		DrawnItem field = EngineHost.Drawn.Last(d => d.Kind.StartsWith("TextField"));
		TestHost.Click(field.Rect.x + 5, field.Rect.y + 5);
		EngineHost.Type("127.0.0.7");
		EngineHost.Frame();
		TestHost.Click("Connect");
		Assert.False(Network.isClient);
		// No game is listed at that address, so Connect fails and logs it with port 25004.
		Assert.Contains(EngineHost.Log, l => l.Contains("Failed to connect to 127.0.0.7:25004"));

		// the next start shows the saved address; now a game is listed there
		EngineHost.Reset();
		// After the reset the scenes are registered and the first one loaded, as on a fresh start.
		Scenes.RegisterAll();
		EngineHost.LoadFirstScene();
		EngineHost.ListGame(GameType, "Far", ip: "127.0.0.7");
		TestHost.Press(KeyCode.P);
		EngineHost.Frames(2);
		// The address typed before the reset is shown again.
		Assert.NotNull(TestHost.Drawn("127.0.0.7"));
		TestHost.Click("Connect");
		Assert.True(Network.isClient);
	}

	[Fact]
	public void AutomatchJoinsAnOpenGameAfterSkippingFullAndFailedOnes() {
		TestHost.Start();
		// A click in the middle of the start screen enters automatch.
		TestHost.Click(400, 300);
		Assert.Equal("Automatch Screen", Application.loadedLevelName);
		EngineHost.ListGame(GameType, "Full", "automatch", 2, 2);
		HostData refuser = EngineHost.ListGame(GameType, "Refuser", "automatch", refusesJoin: true);
		EngineHost.Seconds(2.6f);
		// The full game is skipped and the refusing one tried once within 2.6 s.
		Assert.Single(EngineHost.Log, l => l.Contains("Failed to connect to Refuser"));
		// the failed game stays listed but is not tried again, and the full one never
		EngineHost.Seconds(2.6f);
		// Another 2.6 s adds no attempt: still one failure and no connection.
		Assert.Single(EngineHost.Log, l => l.Contains("Failed to connect"));
		Assert.False(Network.isClient);

		EngineHost.ListGame(GameType, "Open", "automatch");
		EngineHost.Seconds(2.6f);
		// An open game listed now is joined at the next search.
		Assert.True(Network.isClient);
		Assert.NotNull(TestHost.Drawn("Connected to the game. Waiting for host to start it..."));
		// The refusing game's count stays at 1.
		Assert.Equal(1, refuser.connectedPlayers);
		TestHost.Press(KeyCode.Escape);
		EngineHost.Frame();
		Assert.False(Network.isClient);
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void AutomatchHostsAfterTheSearchTimeSkipsItsOwnGameAndStartsWhenAPlayerJoins() {
		TestHost.Start();
		TestHost.Click(400, 300);
		// After 10.1 s with nothing found automatch hosts, listed with the automatch comment.
		EngineHost.Seconds(10.1f);
		Assert.True(Network.isServer);
		Assert.Equal("automatch", EngineHost.OurListedGame.comment);
		EngineHost.Seconds(3f);
		Assert.True(Network.isServer); // its own listed game is not joined
		Assert.DoesNotContain(EngineHost.Log, l => l.Contains("Failed to connect"));

		EngineHost.PlayerJoins();
		EngineHost.Frames(2);
		// A joining player starts the level.
		Assert.Equal("Level 1", Application.loadedLevelName);

		TestHost.Start();
		TestHost.Click(400, 300);
		EngineHost.Seconds(10.1f);
		// In a second run, P while hosting returns to the network menu, stops the server and
		// removes the listing.
		TestHost.Press(KeyCode.P);
		EngineHost.Frame();
		Assert.Equal("Network Menu", Application.loadedLevelName);
		Assert.False(Network.isServer);
		Assert.Null(EngineHost.OurListedGame);
	}

	[Fact]
	public void LevelLoadHoldsIncomingMessagesAndDropsThoseOfTheOldLevel() {
		TestHost.Start();
		NetworkLevelLoader loader = NetworkLevelLoader.Instance;
		EngineHost.ListGame(GameType, "Host", ip: "127.0.0.2");
		Network.Connect("127.0.0.2", 25004);
		EngineHost.Frames(2);
		GameObject snow = Scenes.CharacterPrefab(WhichCharacter.Snow);
		EngineHost.DeliverRpc(loader.networkView.viewID, "LoadLevelRPC", "Level 1", 1);
		EngineHost.RemoteInstantiate(snow, Vector3.zero, Quaternion.identity);  // sent before the load: dropped
		// Instantiations sent after this carry the new prefix, so they wait for the load instead
		// of being dropped.
		EngineHost.PeerLevelPrefix = 1;
		NetworkViewID kept = EngineHost.RemoteInstantiate(snow, Vector3.one, Quaternion.identity); // held until loaded
		EngineHost.Frame();
		// the load lasts a frame: the old scene runs on with the queue paused
		Assert.True(loader.IsLoadingLevel && !Network.isMessageQueueRunning);
		Assert.Equal(Scenes.Splash, Application.loadedLevelName);
		EngineHost.Frame();
		Assert.True(loader.IsLoadingLevel == false && Network.isMessageQueueRunning);
		// One frame on, the level is in and the queue runs, but the held instantiation has not run
		// yet.
		Assert.Equal("Level 1", Application.loadedLevelName);
		Assert.Null(CharacterLogic.SnowCharacter);
		EngineHost.Frame();
		// It arrives on the next frame with the id and position it was sent with.
		Assert.Equal(kept, CharacterLogic.SnowCharacter.networkView.viewID);
		Assert.Equal(Vector3.one, CharacterLogic.SnowCharacter.transform.position);
		// one loader survives the load (the level's own copy goes)
		Assert.Same(loader, NetworkLevelLoader.Instance);
		// Exactly one loader remains.
		Assert.Single(Object.FindObjectsOfType(typeof(NetworkLevelLoader)));
	}

	[Fact]
	public void ServerSendsItsTimeAndClientsAverageTheLastOffsets() {
		TestHost.Level(partner: true);
		int before = EngineHost.NetSent.Count(m => m.Name == "SetServerTimeRPC");
		EngineHost.Seconds(1f);
		// The server sent its time 4 times in one second.
		Assert.Equal(4, EngineHost.NetSent.Count(m => m.Name == "SetServerTimeRPC") - before);
		Assert.Equal(Time.time, NetworkTime.Current.ServerTime);

		ClientLevel();
		NetworkTime time = NetworkTime.Current;
		// A buffer of two keeps only the two newest offsets.
		time.BufferSize = 2;
		NetworkViewID id = time.networkView.viewID;
		EngineHost.DeliverRpc(id, "SetServerTimeRPC", Time.time + 1 / 60f + 2f);
		EngineHost.DeliverRpc(id, "SetServerTimeRPC", Time.time + 1 / 60f + 2.2f);
		EngineHost.Frame();
		// Each RPC sends the time plus 1/60 for the frame stepped before the check, so the offsets
		// are 2 and 2.2, and their mean 2.1 is added to local time.
		Assert.Equal(Time.time + 2.1f, time.ServerTime, 3);
		EngineHost.DeliverRpc(id, "SetServerTimeRPC", Time.time + 1 / 60f + 3f);
		EngineHost.Frame();
		// A third offset of 3 pushes out the 2, so the mean becomes (2.2 + 3) / 2 = 2.6.
		Assert.Equal(Time.time + 2.6f, time.ServerTime, 3);
	}

	[Fact]
	public void DesiredOwnerTakesTheViewAndSpawnedObjectsGetAViewIdEverywhere() {
		ClientLevel();
		NetworkView lantern = GameObject.Find("Lantern").networkView;
		Assert.True(lantern.isMine);
		// On the client the lantern's view is taken over, and ChangeOwnerRPC announces it with its
		// id.
		Assert.Equal(lantern.viewID, (NetworkViewID)Sent("ChangeOwnerRPC").Args[0]);
		// the server spawns the moth: the client's copy gets the server's view id
		NetworkViewID id = EngineHost.PeerViewID();
		EngineHost.DeliverRpc(GameObject.Find("Moth Spawner").networkView.viewID, "InstantiateObjectRPC", id);
		EngineHost.Frame();
		NetworkView copy = GameObject.Find("Moth(Clone)").networkView;
		Assert.Equal(id, copy.viewID);
		// The copy belongs to the server, so it is not this peer's.
		Assert.False(copy.isMine);

		TestHost.Level(partner: true);
		GameObject.Find("Moth Spawner").GetComponent<SpawnAction>().DoEvent();
		copy = GameObject.Find("Moth(Clone)").networkView;
		Assert.True(copy.isMine);
		// On the server DoEvent spawns the moth as its own and sends its view id with
		// InstantiateObjectRPC.
		Assert.Equal(copy.viewID, (NetworkViewID)Sent("InstantiateObjectRPC").Args[0]);
	}

	[Fact]
	public void PartnerLeavingRemovesItsCharacterAndOpensTheMenuWhileTheLocalOneMovesOn() {
		TestHost.Level(partner: true);
		NetworkPlayer partner = EngineHost.Connections[0];
		EngineHost.RemoteInstantiate(Scenes.CharacterPrefab(WhichCharacter.Sand), new Vector3(2, 0, 0), Quaternion.identity);
		EngineHost.Frames(2);
		// The partner's Sand instantiation is buffered under that partner.
		Assert.Contains(EngineHost.NetBuffered, m => m.Sender == partner);
		EngineHost.PlayerLeaves(partner);
		EngineHost.Frame();
		Assert.Null(CharacterLogic.SandCharacter);
		Assert.DoesNotContain(EngineHost.NetBuffered, m => m.Sender == partner);
		Assert.True(GameMenu.Current.ShowMenu);
		// Once the partner leaves, its Sand is removed, its buffered messages go and the menu
		// opens with the player-left text.
		Assert.Equal(GameMenu.Current.PlayerLeftText, GameMenu.Current.LabelText);
		EngineHost.Press(KeyCode.D);
		EngineHost.Seconds(0.5f);
		// The local Snow still walks with D while the menu shows.
		Assert.True(CharacterLogic.SnowCharacter.transform.position.x > 0.5f);

		ClientLevel();
		EngineHost.RemoteInstantiate(Scenes.CharacterPrefab(WhichCharacter.Snow), Vector3.zero, Quaternion.identity);
		EngineHost.Frames(2);
		EngineHost.DropClient();
		EngineHost.Frames(2);
		Assert.Null(CharacterLogic.SnowCharacter);
		Assert.NotNull(CharacterLogic.SandCharacter);
		Assert.True(GameMenu.Current.ShowMenu);
		EngineHost.Press(KeyCode.L);
		EngineHost.Seconds(0.5f);
		// As client, losing the server removes the server's Snow but keeps the local Sand, which L
		// still moves right.
		Assert.True(CharacterLogic.SandCharacter.transform.position.x > 2.5f);
	}

	[Fact]
	public void OnlyTheOwnerSendsACharactersRpcsAndThePeersArriveFromIt() {
		ClientLevel();
		NetworkViewID snowId = EngineHost.RemoteInstantiate(Scenes.CharacterPrefab(WhichCharacter.Snow), Vector3.zero, Quaternion.identity);
		EngineHost.Frame();
		CharacterLogic snow = CharacterLogic.SnowCharacter, sand = CharacterLogic.SandCharacter;
		Assert.Throws<System.Exception>(() => snow.Emotioneer.SetEmotionState(EmotionState.Happy));
		Assert.Throws<System.Exception>(() => snow.MoveLeft(true));
		snow.SendMessage("OnKilled");
		// Snow belongs to the server here, so changing her emotion or moving her throws, and a
		// kill sends no RPC.
		Assert.Null(Sent("OnKilledRPC"));

		sand.Emotioneer.SetEmotionState(EmotionState.Sad);
		Assert.Equal(EmotionState.Sad, sand.Emotioneer.EmotionState);
		// The local Sand's emotion changes at once and is sent as its int value.
		Assert.Equal(new object[] { (int)EmotionState.Sad }, Sent("SetEmotionStateRPC").Args);
		EngineHost.DeliverRpc(snowId, "SetEmotionStateRPC", (int)EmotionState.Happy);
		EngineHost.Frame();
		// An RPC on Snow's view applies the server's choice to her.
		Assert.Equal(EmotionState.Happy, snow.Emotioneer.EmotionState);
	}

	[Fact]
	public void CharacterStateGoesToThePeerAndThePeersStateSnapsWhenFar() {
		TestHost.Level(partner: true);
		NetworkViewID sand = EngineHost.RemoteInstantiate(Scenes.CharacterPrefab(WhichCharacter.Sand), new Vector3(2, 0, 0), Quaternion.identity);
		EngineHost.Seconds(0.2f);
		NetworkViewID snow = CharacterLogic.SnowCharacter.networkView.viewID;
		NetMessage state = EngineHost.NetSent.Last(m => m.Kind == "State" && m.View == snow);
		Assert.Equal(new Vector3(Scenes.SnowSpawnX, 0, 0), (Vector3)state.Args[5]);
		// The server sends Snow's state, with her position as the sixth argument, and nothing for
		// the remote Sand.
		Assert.DoesNotContain(EngineHost.NetSent, m => m.Kind == "State" && m.View == sand);
		// Each of these component types must have sent state on some view.
		foreach (System.Type t in new[] { typeof(AimControlMover), typeof(HeadTilt), typeof(NetworkRigidbody) })
			Assert.Contains(EngineHost.NetSent, m => m.Kind == "State" && NetworkView.Find(m.View).GetComponents<MonoBehaviour>().Any(t.IsInstanceOfType));

		// A state as from Sand's owner, with five false flags, a position and a zero vector.
		EngineHost.DeliverState(sand, false, false, false, false, false, new Vector3(2.2f, 0, 0), Vector3.zero);
		EngineHost.Frame();
		Assert.InRange(CharacterLogic.SandCharacter.transform.position.x, 2f, 2.2f); // near: eased toward
		EngineHost.DeliverState(sand, false, false, false, false, false, new Vector3(5, 0, 0), Vector3.zero);
		EngineHost.Frame();
		Assert.Equal(5, CharacterLogic.SandCharacter.transform.position.x, 1); // far: snaps
	}
}
