/*
 * Detaches the finished WWW from the request before wrapping it as HttpImageResponse, which
 * disposes it.
 */
using Or.Net;
using UnityEngine;
using Or.Serialization;
using Or.DI;

namespace Brirezo.Net
{
	public class HttpImageRequest : Or.Net.HttpWebRequest
	{
		public HttpImageRequest ()
		{
		}
		protected override HttpResponse OnResponse()
		{
			WWW www = m_www;
			m_www = null;
			return new HttpImageResponse(www);
		}
	}
}
