/*
 * Holds the token and consumer credentials that GetOAuthConsumer parses from the native JSON.
 */
namespace TORVATRA.Unity.OlgId
{
    internal class OAuthConsumerMessage
    {
        public string token;

        public string tokenSecret;

        public string consumerKey;

        public string consumerSecret;
    }
}
