/*
 * Builds two RPC commands for this event through GenerateCommandAuto, and Make forwards a
 * JsonDictionary of item quantities as its only argument.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;
using Or.Serialization;

namespace Brirezo.Commands {
  public class Event15102301: Command {
    public static RpcCommand Get() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand Make( JsonDictionary itemQuantities ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), itemQuantities); }
  }
}
