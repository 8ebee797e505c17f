/*
 * Handler receiving only a JsonObject result, with no command attached.
 */
using Or.Serialization;
namespace Brirezo.Net
{
	public delegate void OnRpcResultDelegate(JsonObject result);
}
