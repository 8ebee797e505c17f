/*
 * Builds one RPC command, with no arguments, for getting the poster.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    public class Poster : Command
    {
        public static RpcCommand Get() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
    }
}
