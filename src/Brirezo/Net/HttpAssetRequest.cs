/*
 * Fetches an asset bundle through Unity's WWW cache. Create fills in url, hash and both callbacks;
 * GetWWW loads from cache or downloads by that hash; OnResponse wraps the finished WWW as
 * HttpAssetResponse.
 */
using Or.Net;
using Or.DI;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Net
{
	public class HttpAssetRequest : Or.Net.HttpWebRequest
	{
		public Hash128 hash;
		public HttpAssetRequest ()
		{
		}
		public static HttpAssetRequest Create (string url, Hash128 hash, HttpResponseDelegate onSucceeded, HttpResponseDelegate onFailed)
		{
			var r = new HttpAssetRequest ();
			r.url = url;
			r.hash = hash;
			r.onSucceeded = onSucceeded;
			r.onFailed = onFailed;
			return r;
		}
		protected override WWW GetWWW ()
		{
			return WWW.LoadFromCacheOrDownload(url, hash);
		}
		protected override HttpResponse OnResponse ()
		{
			return new HttpAssetResponse(m_www);
		}
	}

}
