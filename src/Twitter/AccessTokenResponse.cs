/*
 * Holds an access token with its secret and the account's user id and screen name.
 */
namespace Twitter
{
    public class AccessTokenResponse
    {
        public string Token
        {
            get;
            set;
        }

        public string TokenSecret
        {
            get;
            set;
        }

        public string UserId
        {
            get;
            set;
        }

        public string ScreenName
        {
            get;
            set;
        }
    }
}
