/*
 * Builds the RPC commands for the item shop. Each static method passes its own MethodBase and its
 * arguments, in declaration order, to GenerateCommandAuto, and Buy also reports magic spend when
 * it succeeds.
 */
using Brirezo.Core;
using Brirezo.Net;
using System.Reflection;
using Or.Serialization;
using Or.DI;
using Brirezo.Services;

namespace Brirezo.Commands
{
    public class ItemShop : Command
    {
        public static RpcCommand GetShops() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GetLineup(int category) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), category); }
        public static RpcCommand Buy(int shop_id, int quantity, JsonDictionary assumed_resource)
        {
            var cmd = GenerateCommandAuto(MethodBase.GetCurrentMethod(), shop_id, quantity, assumed_resource);
            // Assigning with = replaces any handler already on the command. The closure captures
            // assumed_resource, so the tracked amount is the one that was sent: {"magic": 50}
            // reports 50 under "item_shop.buy", and nothing is tracked if there is no "magic" key.
            cmd.onSucceed = (result) =>
            {
                var data = (JsonDictionary)result;
                if (data != null && data.ContainsKey("result") && ((bool)data["result"]) && assumed_resource.ContainsKey("magic"))
                {
                    var metaps = Container.Get<MetapsService>();
                    metaps.TrackSpend("magic", "item_shop.buy", (int)assumed_resource["magic"]);
                }
            };
            return cmd;
        }
        public static RpcCommand ResetNews(int[] categories) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), categories); }
        public static RpcCommand HasNew() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
    }
}
