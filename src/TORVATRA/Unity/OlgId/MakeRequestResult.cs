/*
 * Wraps the network layer's request result as a public struct with status code, body and headers.
 * The headers dictionary is shared, not copied.
 */
using System.Collections.Generic;

namespace TORVATRA.Unity.OlgId
{
	using Net;

	public struct MakeRequestResult
	{
		public int StatusCode;
		public string Body;
		public Dictionary<string, string> Headers;

		internal MakeRequestResult(Net.MakeRequestResult result)
		{
			StatusCode = result.rc;
			Body = result.body;
			Headers = result.headers;
		}
	}
}
