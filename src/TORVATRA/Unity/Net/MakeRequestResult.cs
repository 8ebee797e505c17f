/*
 * Response data: an integer status code, rc, a string body and a header dictionary.
 */
using System.Collections.Generic;
namespace TORVATRA.Unity.Net
{
	public struct MakeRequestResult
	{
		public int statusCode;
		public int rc;
		public string body;
		public Dictionary<string, string> headers;
	}
}
