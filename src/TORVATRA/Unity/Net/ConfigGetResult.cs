/*
 * Value structs with public fields: a code string plus a result that nests site, title, webview,
 * social_api, portalapp and mente sections. Every section holds only strings except mente, which
 * also carries an integer flag.
 */
namespace TORVATRA.Unity.Net
{
	public struct ConfigGetResult
	{
		public struct Result
		{
			public struct Mente
			{
				public int flag;
				public string message;
			}
			public struct PortalApp
			{
				public string rule;
			}
			/// <summary>
			/// Scheme, host and endpoint are kept as separate strings rather than one address.
			/// </summary>
			public struct SocialApi
			{
				public string scheme;
				public string host;
				public string endpoint;
			}
			public struct Title
			{
				public string profile;
				public string setting;
				public string invite;
				public string inquiry;
				public string support;
				public string point;
				public string rule;
			}
			/// <summary>
			/// Carries the same link fields as Title, minus rule.
			/// </summary>
			public struct WebView
			{
				public string profile;
				public string setting;
				public string invite;
				public string inquiry;
				public string support;
				public string point;
			}
			public string site;
			public ConfigGetResult.Result.Title title;
			public ConfigGetResult.Result.WebView webview;
			public ConfigGetResult.Result.SocialApi social_api;
			public ConfigGetResult.Result.PortalApp portalapp;
			public ConfigGetResult.Result.Mente mente;
		}
		public string code;
		public ConfigGetResult.Result result;
	}
}
