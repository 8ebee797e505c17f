/*
 * Bundles a consumer key and consumer secret with an AccessToken.
 */
namespace TORVATRA.Unity.Net
{
	public struct OAuthParams
	{
		public string consumerKey;
		public string consumerSecret;
		public AccessToken accessToken;
	}
}
