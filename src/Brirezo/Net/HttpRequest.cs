/*
 * Plain HTTP request that gets its HttpRequester from the dependency Container; RpcCaller posts
 * with it.
 */
using Or.Net;
using Or.DI;
using Or.Serialization;

namespace Brirezo.Net
{
	public class HttpRequest : Or.Net.HttpWebRequest
	{
		public HttpRequest ()
		{
		}
		public override HttpRequester GetRequester ()
		{
			return Container.Get<HttpRequester>();
		}
	}
}
