/*
 * Builds RpcCommand objects for an event with pages, prologue and epilogue steps, quest release
 * and a shop. Most methods just pass MethodBase.GetCurrentMethod and their parameters to the
 * inherited GenerateCommandAuto. Buy also sets a success callback that reports the caller's
 * assumed magic spend once the reply confirms result true.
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
    public class Event17022401 : Command {
        public static RpcCommand SaveEnterLog()
        {
            // Passes an explicit empty object array, so only the method info is sent, as with the
            // other parameterless factories.
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), new object[] {});
        }

        public static RpcCommand Get()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// page is forwarded unchecked; zero or negative values reach the command as given.
        /// </summary>
        public static RpcCommand SavePage( int page )
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), page);
        }

        /// <summary>
        /// Prologue and epilogue each have an Enter and a Finish factory. The pairing is by name
        /// only; nothing here enforces their order.
        /// </summary>
        public static RpcCommand PrologueEnter()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand PrologueFinish()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand EpilogueEnter()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand EpilogueFinish()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand ReleaseQuest()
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
            // Assigning with = replaces any existing success handler rather than adding to it.
            command.onSucceed = delegate( JsonObject result ) {
                JsonDictionary d = (JsonDictionary)result;
                if (d != null) {
                    // Only a non-null reply whose "result" is true leads to tracking.
                    if (d.ContainsKey("result") && (bool)d["result"]) {
                        // The amount is read from the captured assumed_resource, not the reply.
                        // For example, {"magic": 120} with a true result reports ("magic",
                        // "item_shop.buy", 120).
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
