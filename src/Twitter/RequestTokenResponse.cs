/*
 * Holds a request token and its secret as two settable strings.
 */
namespace Twitter
{
    public class RequestTokenResponse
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
    }
}
