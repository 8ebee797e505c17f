/*
 * Builds the single RPC command that fetches notices, with no arguments.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    public class NoticeBox : Command
    {
        public static RpcCommand GetNotices() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
    }
}
