/*
 * Builds the RPC commands for a quick item purchase, and reports the magic spent to MetapsService
 * when a purchase succeeds.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;
using Or.Serialization;
using Or.DI;
using Brirezo.Services;

namespace Brirezo.Commands
{
    public class ItemQuicklyShop : Command
    {
        public static RpcCommand GetLineup(int item_id) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), item_id); }
        public static RpcCommand Buy(int item_id, int quantity)
        { 
            var cmd = GenerateCommandAuto(MethodBase.GetCurrentMethod(), item_id, quantity);
            // The handler only tracks when the reply is a dictionary whose "result" is true. The
            // tracked amount is the quantity itself, so Buy(5, 3) reports 3.
            cmd.onSucceed = (result) =>
            {
                var data = (JsonDictionary)result;
                if (data != null && data.ContainsKey("result") && ((bool)data["result"]))
                {
                    var metaps = Container.Get<MetapsService>();
                    metaps.TrackSpend("magic", "ItemQuicklyShop.buy", quantity);
                }
            };
            return cmd;
        }
    }
}
