/*
 * Pairs an access token with its secret in a plain value type.
 */
namespace TORVATRA.Unity.Net
{
	public struct AccessToken
	{
		public string Token;
		public string TokenSecret;

		public AccessToken(string token, string tokenSecret)
		{
			Token = token;
			TokenSecret = tokenSecret;
		}
	}
}
