/*
 * Handler receiving an RpcCommand together with its JsonObject result.
 */
using Or.Serialization;
namespace Brirezo.Net
{
	public delegate void OnRpcDoneDelegate(RpcCommand command, JsonObject result);
}
