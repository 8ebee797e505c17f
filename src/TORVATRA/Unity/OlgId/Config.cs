/*
 * OlgId settings struct of ids, keys, URLs and a sandbox flag. Environment is internal, so only
 * code in this assembly can set it.
 */
using TORVATRA.Unity;
using System;
namespace TORVATRA.Unity.OlgId
{
	public struct Config
	{
		public string AppId;
		public string ConsumerKey;
		public string ConsumerSecret;
		public string ClientId;
		public string ClientSecret;
		public string OAuthSignaturePublicKey;
		public string RedirectUrl;
		public string ValidationCallbackUrl;
		internal string Environment;
		public bool IsSandbox;
	}
}
