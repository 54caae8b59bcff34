/*
 * Twitter's OAuth 1.0a calls: request token, authorization page, access token and status update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Twitter
{
    public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);
    public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);
    public delegate void PostTweetCallback(bool success);

    public class API
    {
        private const string RequestTokenURL = "https://api.twitter.com/oauth/request_token";
        private const string AuthorizationURL = "https://api.twitter.com/oauth/authorize?oauth_token={0}";
        private const string AccessTokenURL = "https://api.twitter.com/oauth/access_token";
        private const string PostTweetURL = "https://api.twitter.com/1.1/statuses/update.json";

        public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, RequestTokenCallback callback)
        {
            WWW web = SignedPost(RequestTokenURL, consumerKey, consumerSecret, string.Empty, string.Empty,
                                 new Dictionary<string, string> { { "oauth_callback", "oob" } }, new Dictionary<string, string>());
            yield return web;

            Dictionary<string, string> values = ParseResponse(web);
            if (!values.ContainsKey("oauth_token") || !values.ContainsKey("oauth_token_secret"))
            {
                callback(false, null);
                yield break;
            }

            callback(true, new RequestTokenResponse { Token = values["oauth_token"], TokenSecret = values["oauth_token_secret"] });
        }

        public static void OpenAuthorizationPage(string requestToken)
        {
            Application.OpenURL(string.Format(AuthorizationURL, requestToken));
        }

        public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, AccessTokenCallback callback)
        {
            WWW web = SignedPost(AccessTokenURL, consumerKey, consumerSecret, requestToken, string.Empty,
                                 new Dictionary<string, string> { { "oauth_verifier", pin } }, new Dictionary<string, string>());
            yield return web;

            Dictionary<string, string> values = ParseResponse(web);
            if (!values.ContainsKey("oauth_token") || !values.ContainsKey("oauth_token_secret") ||
                !values.ContainsKey("user_id") || !values.ContainsKey("screen_name"))
            {
                callback(false, null);
                yield break;
            }

            callback(true, new AccessTokenResponse
            {
                Token = values["oauth_token"],
                TokenSecret = values["oauth_token_secret"],
                UserId = values["user_id"],
                ScreenName = values["screen_name"]
            });
        }

        public static IEnumerator PostTweet(string text, string consumerKey, string consumerSecret, AccessTokenResponse response, PostTweetCallback callback)
        {
            WWW web = SignedPost(PostTweetURL, consumerKey, consumerSecret, response.Token, response.TokenSecret,
                                 new Dictionary<string, string>(), new Dictionary<string, string> { { "status", text } });
            yield return web;

            if (!string.IsNullOrEmpty(web.error))
            {
                Debug.Log("Twitter status update failed: " + web.error + " " + web.text);
            }
            callback(string.IsNullOrEmpty(web.error));
        }

        // A POST whose Authorization header carries the OAuth parameters and their HMAC-SHA1 signature
        // over the method, the address and every parameter, sorted and encoded (OAuth 1.0a).
        private static WWW SignedPost(string url, string consumerKey, string consumerSecret, string token, string tokenSecret,
                                      Dictionary<string, string> oauthParameters, Dictionary<string, string> postParameters)
        {
            Dictionary<string, string> oauth = new Dictionary<string, string>(oauthParameters);
            oauth["oauth_consumer_key"] = consumerKey;
            oauth["oauth_nonce"] = Guid.NewGuid().ToString("N");
            oauth["oauth_signature_method"] = "HMAC-SHA1";
            oauth["oauth_timestamp"] = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
            oauth["oauth_version"] = "1.0";
            if (!string.IsNullOrEmpty(token))
            {
                oauth["oauth_token"] = token;
            }

            SortedDictionary<string, string> parameters = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, string> parameter in oauth.Concat(postParameters))
            {
                parameters[UrlEncode(parameter.Key)] = UrlEncode(parameter.Value);
            }
            string baseString = "POST&" + UrlEncode(url) + "&" + UrlEncode(Join(parameters, "&", string.Empty));

            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(UrlEncode(consumerSecret) + "&" + UrlEncode(tokenSecret))))
            {
                oauth["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Content-Type"] = "application/x-www-form-urlencoded";
            headers["Authorization"] = "OAuth " + Join(oauth.ToDictionary(p => UrlEncode(p.Key), p => UrlEncode(p.Value)), ", ", "\"");
            string body = Join(postParameters.ToDictionary(p => UrlEncode(p.Key), p => UrlEncode(p.Value)), "&", string.Empty);

            return new WWW(url, Encoding.UTF8.GetBytes(body), headers);
        }

        private static string Join(IEnumerable<KeyValuePair<string, string>> pairs, string separator, string quote)
        {
            return string.Join(separator, pairs.Select(p => p.Key + "=" + quote + p.Value + quote).ToArray());
        }

        private static string UrlEncode(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        // A form-encoded answer (key=value&...); empty when the request failed.
        private static Dictionary<string, string> ParseResponse(WWW web)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(web.error))
            {
                Debug.Log("Twitter request failed: " + web.error + " " + web.text);
                return values;
            }

            foreach (string pair in web.text.Split('&'))
            {
                string[] keyValue = pair.Split('=');
                if (keyValue.Length == 2)
                {
                    values[Uri.UnescapeDataString(keyValue[0])] = Uri.UnescapeDataString(keyValue[1]);
                }
            }
            return values;
        }
    }
}
