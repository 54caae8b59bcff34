using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PredicateHD = System.Predicate<UnityEngine.HostData>;

[AddComponentMenu("Gui/Automatch Screen")]
public class AutomatchScreen : BaseGUI
{
    #region Constants

    private const string PLAYER_PREFS_TWITTER_USER_ID = "TwitterUserID";
    private const string PLAYER_PREFS_TWITTER_USER_SCREEN_NAME = "TwitterUserScreenName";
    private const string PLAYER_PREFS_TWITTER_USER_TOKEN = "TwitterUserToken";
    private const string PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET = "TwitterUserTokenSecret";

    #endregion

    #region Fields

    public string GameTypeName;
    public float SearchTimeMin = 5f;
    public float SearchTimeMax = 10f;
    public string StartScene;
    public Texture Background;
    public float HostListRefreshInterval = 2.5f;
    public float TwitterLayoutWidth = 200f;
    public float TwitterLayoutPadding = 10f;

    public string DefaultTwitterText;

    private readonly List<string> _failedConnections = new List<string>();

    private string _gameName;
    private float _startTime;
    private bool _searching;
    private bool _joining;
    private bool _connected;
    private string _connectingToName;

    private Twitter.RequestTokenResponse _twitterRequestTokenResponse;
    private Twitter.AccessTokenResponse _twitterAccessTokenResponse;
    private bool _isExpectingPIN;
    private string _pin = string.Empty;

    private string _tweet;
    private bool _isTweeting;
    private bool _tweeted;
    private bool _tweetError;

    #endregion

    #region MonoBehaviour Functions
    
    public void Start()
    {
        #if !UNITY_WEBPLAYER
        LoadTwitterUserInfo();
        #endif

        _tweet = DefaultTwitterText;

        _gameName = Random.Range(int.MinValue, int.MaxValue).ToString();
        StartCoroutine(RefreshHostListCoroutine());
        _startTime = Time.time - Random.Range(0f, SearchTimeMax-SearchTimeMin);
        _searching = true;

        Mixpanel.SendEvent("automatch_started");
    }

    public void Update()
    {
        if (Time.time > _startTime+SearchTimeMax && !Network.isServer && !_joining && !_connected)
        {
            Network.InitializeServer(1, 25004, !Network.HavePublicAddress());
            MasterServer.RegisterHost(GetFullGameTypeName(), _gameName, "automatch");
        }
        if (!_joining && _searching)
        {
            var hostData = new List<HostData>(MasterServer.PollHostList());
            hostData.RemoveAll(new PredicateHD((hd) => (hd.gameName == _gameName || hd.connectedPlayers >= hd.playerLimit || _failedConnections.Contains(hd.gameName))));
            if (hostData.Count > 0)
            {
                if (Network.isServer)
                {
                    Network.Disconnect();
                }

                _joining = true;
                var host = hostData[Random.Range(0, hostData.Count)];
                _connectingToName = host.gameName;
                Network.Connect(host);
            }
        }
        // If they hit 'P', go to the network menu.
        if (Input.GetKeyDown(KeyCode.P))
        {
            if (Network.isServer)
            {
                Network.Disconnect();
            }
            Application.LoadLevel("Network Menu");
        }
        // If they hit ESC, cancel the game.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Network.isServer || Network.isClient)
            {
                Network.Disconnect();
            }

            Mixpanel.SendEvent("automatch_cancelled", new Dictionary<string, object>{
                { "duration", Time.time - _startTime }
            });

            Application.LoadLevel(0);
        }
    }

    public void OnGUI()
    {
        GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), Background);

        // Update all the components
        foreach (ScreenElement element in FindObjectsOfType(typeof(ScreenElement)))
        {
            element.DoGUI();
        }

        // For debugging
        if (Debug.isDebugBuild)
        {
            if (_connected)
            {
                GUILayout.Label("Connected to the game. Waiting for host to start it...");
            }
            else if (_joining)
            {
                GUILayout.Label("Found a game. Attempting to join it...");
            }
            else if (!Network.isServer)
            {
                GUILayout.Label("Searching for a game to join...");
            }
            else
            {
                GUILayout.Label("Could not find a game. Now hosting a game for another to join...");
            }
        }

        #if !UNITY_WEBPLAYER
        OnTwitterGUI();
        #endif
    }

    #endregion

    #region Network Functions

    public void OnConnectedToServer()
    {
        _joining = false;
        _connected = true;
        _searching = false;

        Mixpanel.SendEvent("automatch_succeeded", new Dictionary<string, object>{
            { "duration", Time.time - _startTime }
        });
    }

    public void OnFailedToConnect(NetworkConnectionError error)
    {
        _joining = false;
        _failedConnections.Add(_connectingToName);

        Mixpanel.SendEvent("automatch_connection_failed", new Dictionary<string, object>{
            { "duration", Time.time - _startTime },
            { "error_type", error.ToString() }
        });
    }

    public void OnDisconnectedFromServer(NetworkDisconnection mode)
    {
        _connected = false;
        _searching = true;
        _startTime = Time.time - Random.Range(0f, SearchTimeMax-SearchTimeMin);
    }

    public void OnPlayerConnected(NetworkPlayer player)
    {
        _searching = false;
        NetworkLevelLoader.Instance.LoadLevel(StartScene);

        Mixpanel.SendEvent("automatch_succeeded", new Dictionary<string, object>{
            { "duration", Time.time - _startTime }
        });
    }

    #endregion
    
    private void RefreshHostList()
    {
        MasterServer.ClearHostList();
        MasterServer.RequestHostList(GetFullGameTypeName());
    }

    private string GetFullGameTypeName()
    {
        return GameTypeName+" 1.3";
    }
    
    #region Twitter

    private void LoadTwitterUserInfo()
    {
        _twitterAccessTokenResponse = new Twitter.AccessTokenResponse()
        {
            UserId = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_ID),
            ScreenName = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME),
            Token = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN),
            TokenSecret = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET)
        };
    }

    private void OnTwitterGUI()
    {
        Rect layoutRect = new Rect(Screen.width - TwitterLayoutWidth - TwitterLayoutPadding, 0f, TwitterLayoutWidth, Screen.height-TwitterLayoutPadding);
        GUILayout.BeginArea(layoutRect);
        GUILayout.FlexibleSpace();

        if (_isExpectingPIN)
        {
            GUILayout.Label("After authorizing \"WAY Game\" to access your Twitter account, enter the PIN here:");
            _pin = GUILayout.TextField(_pin);

            if (GUILayout.Button("Next"))
            {
                StartCoroutine(Twitter.API.GetAccessToken("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET",
                                                          _twitterRequestTokenResponse.Token, _pin, OnTwitterAccessTokenCallback));
            }
        }
        else if (string.IsNullOrEmpty(_twitterAccessTokenResponse.ScreenName))
        {
            GUILayout.Label("Can't find a partner? Send a tweet!");
            if (GUILayout.Button("Link With Twitter"))
            {
                StartCoroutine(Twitter.API.GetRequestToken("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET",
                                                           OnTwitterRequestTokenCallback));
            }
        }
        else
        {
            GUI.enabled = !_isTweeting && !_tweeted && !_tweetError;
            GUILayout.Label("Tweeting as "+_twitterAccessTokenResponse.ScreenName+".");
            _tweet = GUILayout.TextArea(_tweet, 140);
            GUI.enabled = true;

            if (_tweeted)
            {
                Color originalColor = GUI.color;
                GUI.color = Color.green;
                GUILayout.Label("Tweet Posted!");
                GUI.color = originalColor;
            }
            else if (_tweetError)
            {
                Color originalColor = GUI.color;
                GUI.color = Color.red;
                GUILayout.Label("Error :-(");
                GUI.color = originalColor;
            }
            else
            {
                GUI.enabled = !_isTweeting;
                if (GUILayout.Button("Post Tweet!"))
                {
                    StartCoroutine(Twitter.API.PostTweet(_tweet, "YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET",
                                                         _twitterAccessTokenResponse, OnTweetPosted));
                    _isTweeting = true;
                }
                GUI.enabled = true;
            }

            if (GUILayout.Button("Un-Link Twitter"))
            {
                UnlinkTwitter();
            }
        }

        GUILayout.EndArea();
    }

    private void OnTwitterRequestTokenCallback(bool success, Twitter.RequestTokenResponse response)
    {
        if(success)
        {
            _twitterRequestTokenResponse = response;
            Twitter.API.OpenAuthorizationPage(response.Token);
            _isExpectingPIN = true;
        }
        else
        {
            Debug.LogWarning("Error getting Twitter request token.");
        }
    }

    private void OnTwitterAccessTokenCallback(bool success, Twitter.AccessTokenResponse response)
    {
        if (success)
        {
            _twitterAccessTokenResponse = response;

            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_ID, response.UserId);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, response.ScreenName);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN, response.Token);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET, response.TokenSecret);

            _isExpectingPIN = false;

            Mixpanel.SendEvent("twitter_linked");
        }
        else
        {
            Debug.LogWarning("Error getting Twitter access token.");
        }
    }

    private void OnTweetPosted(bool success)
    {
        _isTweeting = false;
        if (success)
        {
            _tweeted = true;
            Mixpanel.SendEvent("tweet_sent");
        }
        else
        {
            _tweetError = true;
        }
    }

    private void UnlinkTwitter()
    {
        _twitterAccessTokenResponse = new Twitter.AccessTokenResponse();
        
        PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_ID);
        PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME);
        PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_TOKEN);
        PlayerPrefs.DeleteKey(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);

        _isTweeting = false;
        _tweeted = false;
        _tweetError = false;

        Mixpanel.SendEvent("twitter_unlinked");
    }
    #endregion

    #region Coroutines

    private IEnumerator RefreshHostListCoroutine()
    {
        while (true)
        {
            RefreshHostList();
            yield return new WaitForSeconds(HostListRefreshInterval);
        }
    }

    #endregion
}
