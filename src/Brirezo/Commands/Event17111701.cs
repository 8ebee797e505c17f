/*
 * Builds RpcCommand objects for an event's shop: entry log, data, lineup and Buy. Each method
 * passes MethodBase.GetCurrentMethod and its parameters to the inherited GenerateCommandAuto. Buy
 * also sets a success callback that reports the caller's assumed magic spend.
 */
using System.Reflection;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Queries;
using Brirezo.Services;
using Or;
using Or.Serialization;
using DI = Or.DI;

namespace Brirezo.Commands {
    public class Event17111701 : Command {
        public static RpcCommand SaveEnterLog()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand Get()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand GetLineup()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand Buy(int shop_id, int quantity, JsonDictionary assumed_resource)
        {
            RpcCommand command = GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), shop_id, quantity, assumed_resource);
            // The = replaces any success handler already set on the command.
            command.onSucceed = delegate( JsonObject result ) {
                JsonDictionary d = (JsonDictionary)result;
                if (d != null) {
                    // A null reply, a missing "result" key or a false result skips tracking.
                    if (d.ContainsKey("result") && (bool)d["result"]) {
                        // The spend comes from the captured assumed_resource. For example,
                        // {"magic": 40} reports 40, while a dictionary without "magic" reports
                        // nothing.
                        if (assumed_resource.ContainsKey("magic")) {
                            MetapsService metaps = DI.Container.Get<MetapsService> ();
                            metaps.TrackSpend ("magic", "item_shop.buy", (int)assumed_resource["magic"]);
                        }
                    }
                }
            };
            return command;
        }
    }
}
