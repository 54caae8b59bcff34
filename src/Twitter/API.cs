/*
 * Twitter's OAuth 1.0a calls: request token, authorization page, access token and status update.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Twitter
{
    public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);
    public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);
    public delegate void PostTweetCallback(bool success);

    public class API
    {
        public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, RequestTokenCallback callback)
        {
            yield break;
        }

        public static void OpenAuthorizationPage(string requestToken)
        {
        }

        public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, AccessTokenCallback callback)
        {
            yield break;
        }

        public static IEnumerator PostTweet(string text, string consumerKey, string consumerSecret, AccessTokenResponse response, PostTweetCallback callback)
        {
            yield break;
        }
    }
}
