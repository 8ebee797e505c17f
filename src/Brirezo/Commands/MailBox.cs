/*
 * Builds the mailbox RPC commands: refresh, summary, paged subject lists, and opening or deleting
 * one mail by id.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    public class MailBox : Command
    {
        public static RpcCommand Update() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GetSummary() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        /// <summary>
        /// The arguments go in the order limit, then offset. Swapping them at a call site still
        /// compiles, since both are int.
        /// </summary>
        public static RpcCommand GetSubjects(int limit, int offset) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), limit, offset); }
        public static RpcCommand Open(int mailId) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), mailId); }
        public static RpcCommand Delete(int mailId) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), mailId); }
    }
}
