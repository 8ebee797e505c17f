/*
 * Builds the RPC commands for the magic shop's product lists, its campaign lookup, and finishing
 * or cancelling a payment. None of them track spending.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    public class MagicShop : Command
    {
        public static RpcCommand List() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        /// <summary>
        /// Finish and Cancel each send only the payment id string, passed unchanged.
        /// </summary>
        public static RpcCommand Finish(string paymentId) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), paymentId); }
        public static RpcCommand Cancel(string paymentId) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), paymentId); }
        public static RpcCommand ListIos() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GetCampaign() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand ListGooglePlay() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
    }
}
