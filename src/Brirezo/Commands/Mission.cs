/*
 * Builds the mission RPC commands for counting attained missions, refreshing, and confirming one
 * mission by id. None of them attach handlers.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    public class Mission : Command
    {
        public static RpcCommand GetAttainsCount() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand Update() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand Confirm(int missionId) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), missionId); }
    }
}
