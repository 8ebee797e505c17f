/*
 * A code string plus a nested result holding user_id, an OAuth token and token secret, and st.
 */
namespace TORVATRA.Unity.Net
{
	public struct UserCheckResult
	{
		public struct Result
		{
			public string user_id;
			public string oauth_token;
			public string oauth_token_secret;
			public string st;
		}
		public string code;
		public UserCheckResult.Result result;
	}
}
