/*
 * OlgId string plus the callback's status code and response body.
 */
using TORVATRA.Unity;
using UniRx;
namespace TORVATRA.Unity.OlgId
{
	public struct LoginResult
	{
		public string OlgId;
		public int CallbackStatusCode;
		public string CallbackResponseBody;
	}
}
