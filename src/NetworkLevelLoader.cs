/*
 * Keeps one persistent loader whose LoadLevel broadcasts an RPC so every peer loads the same scene
 * with the next level prefix. While the scene loads, each peer pauses incoming messages and
 * sending in group 0, then resumes both once the asynchronous load completes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Class that helps us load a level so players on different scenes
/// won't get hurt or other things.
/// </summary>
[AddComponentMenu("Miscellaneous/Network Level Loader")]
[RequireComponent(typeof(NetworkView))]
public class NetworkLevelLoader : BaseScript
{
    public static NetworkLevelLoader Instance { get; private set; }
    public bool IsLoadingLevel { get; private set; }

    // Our copy of the singleton prefix so we can reference it
    private int _lastLevelPrefix;

    public void Awake()
    {
        // Only need one level loader
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        transform.parent = null;
        DontDestroyOnLoad(gameObject);
        // Group 1 keeps this view's own RPCs outside group 0, which LoadLevelRPC disables for
        // sending.
        networkView.group = 1;
    }

    public void LoadLevel(string levelName)
    {
        // If we're not loading another level
        if (!IsLoadingLevel)
            networkView.RPC("LoadLevelRPC", RPCMode.All, levelName, _lastLevelPrefix + 1);
    }

    [RPC]
    private IEnumerator LoadLevelRPC(string levelName, int levelPrefix)
    {
        // Possible that more than one LoadLevelRPC has arrived?
        if (IsLoadingLevel)
            yield break;

        IsLoadingLevel = true;
        _lastLevelPrefix = levelPrefix;

        Network.SetSendingEnabled(0, false); // Send channel 0
        Network.isMessageQueueRunning = false;
        // A new prefix per load lets peers tell view IDs from the previous level apart from those
        // of the new one.
        Network.SetLevelPrefix(levelPrefix);

        AsyncOperation op = Application.LoadLevelAsync(levelName);
        yield return op;

        Network.isMessageQueueRunning = true;
        Network.SetSendingEnabled(0, true);

        IsLoadingLevel = false;
    }
}
