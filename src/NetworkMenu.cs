/*
 * Lobby GUI for networked play. While offline, the player can host by picking a level (registered
 * with the master server), join a listed host, or connect directly to a saved address. While
 * hosting, it loads the chosen level through NetworkLevelLoader when a client connects or when G
 * is pressed. Escape disconnects and returns to scene 0. The game type sent to the master server
 * has a version suffix.
 */
using UnityEngine;

[AddComponentMenu("Gui/Network Menu")]
public class NetworkMenu : BaseGUI {

	public string GameTypeName;
	public string GameName;
	public string[] LevelOptions;
	public Texture Background;

	/// <summary>
	/// Level chosen when hosting; loaded when a player connects.
	/// </summary>
	private string _levelToLoad;
	
	public void Start() {
		RefreshHostList();
	}

	public void OnGUI() {
		
		// Draw background
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Background);
				
		if (Network.isServer) {
			GUILayout.Label("Started server.\nWaiting for client to connect.");
			
			// HACK: Bypass the need for a client to start the level by pressing 'g'
			if (Input.GetKeyDown(KeyCode.G)) {
				NetworkLevelLoader.Instance.LoadLevel(_levelToLoad);
			}
		}
		else if (Network.isClient) {
			GUILayout.Label("Connected to server.\nWaiting for server to start game.");
		}
		else {
			// HOST AN INTERNET GAME
			GUILayout.Label("Host a game:");
			
			GameName = GUILayout.TextField(GameName);
			
			// i numbers the rows from 1; only the first row's button reads Start and the rest read
			// Resume.
			int i = 1;
			foreach(string level in LevelOptions) {
				GUILayout.BeginHorizontal();
				
				string startLabel = (i == 1) ? "Start" : "Resume";
				
				if (GUILayout.Button(startLabel, GUILayout.Width(75))) {
					_levelToLoad = level;
					// One connection is allowed, and NAT punchthrough is used when there is no
					// public address.
					Network.InitializeServer(1, 25004, !Network.HavePublicAddress());					
					MasterServer.RegisterHost(GetFullGameTypeName(), GameName, level);
					// The row is closed before break so Begin and EndHorizontal stay paired.
					GUILayout.EndHorizontal();
					break;
				}
				
				GUILayout.Label("Level " + i);
				
				GUILayout.EndHorizontal();
				i++;
			}

            // CONNECT TO A LISTED GAME
            GUILayout.Space(20);
            GUILayout.Label("Connect to:");

			HostData[] data = MasterServer.PollHostList();
			if (data.Length > 0) {
				foreach(HostData game in data) {
					GUILayout.BeginHorizontal();
					
					// A full host gets a label and no connect button.
					if (game.connectedPlayers >= game.playerLimit) {
						GUILayout.Label(game.comment + "(full)");
					}
					else {
						if (GUILayout.Button(game.gameName)) {
							Network.Connect(game);
							GUILayout.EndHorizontal();
							break;
						}
						GUILayout.Label(game.comment);
					}
					
					GUILayout.EndHorizontal();
				}
			}
			else {
				GUILayout.Label("(no hosts found)");
			}
			
            if (GUILayout.Button("Refresh List")) {
				RefreshHostList();
			}

            // CONNECT DIRECTLY
            const string connectPeerKey = "DirectConnectHost";

            GUILayout.Space(20);
            GUILayout.Label("Direct connect:");

		    // The direct-connect address lives in PlayerPrefs and is saved only when edited.
		    string savedPeer = PlayerPrefs.GetString(connectPeerKey, string.Empty);
		    string newPeer = GUILayout.TextField(savedPeer);
		    if (savedPeer != newPeer) {
				PlayerPrefs.SetString(connectPeerKey, newPeer);
		    }

		    if (GUILayout.Button("Connect")) {
				Network.Connect(newPeer, 25004);
		    }
		}
	}
	
	public void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			
			bool isOnline = Network.isServer || Network.isClient;
			if(isOnline) {
				Network.Disconnect();
			}

		    Application.LoadLevel(0);
		}
	}

	public void OnPlayerConnected(NetworkPlayer player) {
		NetworkLevelLoader.Instance.LoadLevel(_levelToLoad);
		Mixpanel.SendEvent("private_game_started"); 
	}

	private void RefreshHostList() {    
	    MasterServer.ClearHostList();
        MasterServer.RequestHostList(GetFullGameTypeName()); //add version to filter game types properly.
	}
	
	private string GetFullGameTypeName() {
		// Hosting and listing use the same suffixed name, so only builds with the same suffix see
		// each other.
		return this.GameTypeName + " 1.3";
	}
}
