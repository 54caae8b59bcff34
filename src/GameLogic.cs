/*
 * Runs a level session. On start it hosts a server if not yet networked, spawns the local player's
 * character at the best matching spawn point, and sends a level-loaded analytics event. Which
 * character is local depends on the server or client role and SwapControlledCharacters; the remote
 * character is its opposite. Disconnects remove the remote character. On the server, ReachCutScene
 * counts arrivals per character and loads NextScene once both have arrived.
 */
using UnityEngine;

[AddComponentMenu("Miscellaneous/Game Logic")]
public class GameLogic : BaseScript {

	public static GameLogic Current { get; private set; }

    public GameObject SnowCharacterPrefab;
	public GameObject SandCharacterPrefab;
	public bool OtherCharacterShadow = true;

	public bool EnableEditorSpawns = true;
	public bool SwapControlledCharacters = false;
	public bool EnableCharacterTransformationEffect = false;
	
	public string NextScene;
	/// <summary>
	/// Arrival counters indexed by (int)WhichCharacter; -1 means that character has not arrived.
	/// </summary>
	private readonly int[] _whoReached = {-1, -1};
	
	public void OnEnable() {
		Current = this;
	}
	
	public void OnDisable() {
		Current = null;
	}

	public void Start() {
		// With no connection, a server is opened so Network.Instantiate can spawn. Setting
		// maxConnections to 0 below stops further players from joining.
		if(!Network.isClient && !Network.isServer) {
            Network.InitializeServer(0, 25004, false);
		}

		Network.maxConnections = 0;
		AudioListener.volume = 1;
		
		// Spawn the character belonging to the current player
		SpawnCharacter(GetLocalCharacter());

	    string eventName = "level_loaded " + Application.loadedLevelName;
		
		MixpanelEventAction.LastCheckpoint = eventName;
	    Mixpanel.SendEvent(eventName);
	}
	
	public void Update() {
		// While waiting for another player to connect, allow local debugging by pressed P to spawn remote character
		if (Debug.isDebugBuild) {
			if (Input.GetKeyDown(KeyCode.P)) {
				// Spawns only when no remote character exists, so repeated presses do not add
				// duplicates.
				if (CharacterLogic.RemoteCharacter == null) {
					SpawnCharacter(GetRemoteCharacter());
				}
			}
			if (Input.GetKeyDown(KeyCode.O)) {
                SwapControlledCharacters = !SwapControlledCharacters;
			}
		}
	}

	public void OnPlayerDisconnected(NetworkPlayer player) {
		// Buffered RPCs from the departed player are removed before its character is destroyed on
		// every peer.
		Network.RemoveRPCs(player);
		
		CharacterLogic character = CharacterLogic.RemoteCharacter;
		if (character != null) {
			Network.Destroy(character.gameObject);
		}
	}
	
	public void OnDisconnectedFromServer(NetworkDisconnection info) {
		CharacterLogic character = CharacterLogic.RemoteCharacter;
		if (character != null) {
			Destroy(character.gameObject);
		}
	}
	
	public WhichCharacter GetLocalCharacter() {
		if (SwapControlledCharacters) {
            return Network.isServer ? WhichCharacter.Sand : WhichCharacter.Snow;
		}
		else {
            return Network.isServer ? WhichCharacter.Snow : WhichCharacter.Sand;
		}
	}
	
	public WhichCharacter GetRemoteCharacter() {
		return GetLocalCharacter().Other();
	}

	public GameObject SpawnCharacter(WhichCharacter whichCharacter) {
		GameObject characterPrefab = GetCharacterPrefabFor(whichCharacter);
		if (characterPrefab != null) {
			Vector3 position = GetSpawnPosition(whichCharacter);
			// The character is created on all peers in group 0; a missing prefab returns null.
			return (GameObject)Network.Instantiate(characterPrefab, position, new Quaternion(), 0);
		}
		
		return null;
	}
	
	public void ReachCutScene(WhichCharacter which) {
		if (Network.isClient) {
			return;
		}
		
		// Counters start at -1, so the first arrival raises one to 0; the scene loads only once no
		// counter is negative.
		_whoReached[(int)which]++;

	    foreach (int whoReach in _whoReached) {
            if (whoReach < 0) {
				return;
			}
		}
		
		// A null or empty NextScene leaves both players in the level.
		if (NextScene != null && !NextScene.Equals(string.Empty)) {
			NetworkLevelLoader.Instance.LoadLevel(NextScene);
		}
	}
	
	public static GameLogic GetGameLogic() {
		GameObject gameLogicObject = GameObject.FindGameObjectWithTag("GameLogic");
		return gameLogicObject.GetComponent<GameLogic>();
	}
	
	private GameObject GetCharacterPrefabFor(WhichCharacter whichCharacter) {
		return (whichCharacter == WhichCharacter.Snow) ? 
            SnowCharacterPrefab : 
            SandCharacterPrefab;
	}
	
	private Vector3 GetSpawnPosition(WhichCharacter whichCharacter) {
		bool enableEditorSpawn = EnableEditorSpawns && Application.isEditor;
		
		Vector3 bestSpawnPosition = Vector3.zero;
		// The highest priority wins, and editor spawns get +1000. An editor spawn at Priority 0
		// (scoring 1000) beats a normal one at 5 when editor spawns are enabled in the editor.
		// With no match, the origin is returned.
		int bestSpawnPriority = int.MinValue;
		
		SpawnPoint[] spawnPoints = (SpawnPoint[])FindObjectsOfType(typeof(SpawnPoint));
		foreach(SpawnPoint spawnPoint in spawnPoints) {
			int spawnPriority = spawnPoint.Priority;
			if (spawnPoint.IsEditorSpawn) {
				spawnPriority += 1000;
			}
			
			if (spawnPoint.Character == whichCharacter && spawnPriority > bestSpawnPriority) {
				if (!spawnPoint.IsEditorSpawn || enableEditorSpawn) {
					bestSpawnPosition = spawnPoint.transform.position;
					bestSpawnPriority = spawnPriority;
				}
			}
		}
		
		return bestSpawnPosition;
	}
}
