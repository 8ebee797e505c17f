/*
 * Builds the large boss shop's lineup and purchase commands. A successful Buy whose
 * assumed_resource has a "magic" entry reports that amount to MetapsService.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;
using Or.Serialization;
using Or.DI;
using Brirezo.Services;

namespace Brirezo.Commands
{
    public class LargeBossShop : Command
    {
        public static RpcCommand GetLineup() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand Buy(int shop_id, int quantity, JsonDictionary assumed_resource)
        {
            var cmd = GenerateCommandAuto(MethodBase.GetCurrentMethod(), shop_id, quantity, assumed_resource);
            // The spend is logged under the same "item_shop.buy" label as ItemShop.Buy, so
            // purchases from both shops share one label. The handler needs a dictionary reply
            // whose "result" is true.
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
    }
}
