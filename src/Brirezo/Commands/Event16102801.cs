/*
 * Builds RpcCommand objects for an event's shop, bath and talk calls. Most methods pass
 * MethodBase.GetCurrentMethod and their parameters to the inherited GenerateCommandAuto and return
 * the result. Buy is the exception: it then installs a success callback. When the reply reports
 * result true, that callback reports the magic amount the caller put in assumed_resource. The
 * callback runs later, when the command succeeds, and reads the caller's dictionary at that
 * moment.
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
    public class Event16102801 : Command {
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
            // Assigning with = replaces any success handler already on the command, leaving this
            // callback as the only one.
            command.onSucceed = delegate( JsonObject result ) {
                JsonDictionary d = (JsonDictionary)result;
                // A null reply skips tracking entirely.
                if (d != null) {
                    // Tracking needs a "result" key whose value is true. A reply of {"result":
                    // false}, or one without the key, records nothing.
                    if (d.ContainsKey("result") && (bool)d["result"]) {
                        // The amount comes from the captured assumed_resource, not from the reply.
                        // For example, with {"magic": 30} and a true result, TrackSpend receives
                        // ("magic", "item_shop.buy", 30). Without a "magic" key nothing is
                        // reported.
                        if (assumed_resource.ContainsKey("magic")) {
                            MetapsService metaps = DI.Container.Get<MetapsService> ();
                            metaps.TrackSpend ("magic", "item_shop.buy", (int)assumed_resource["magic"]);
                        }
                    }
                }
            };
            return command;
        }

        public static RpcCommand GetWomenBathTop()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// cardSeqIds is sent as one int array, with no length or null check here.
        /// </summary>
        public static RpcCommand BathingStart(int[] cardSeqIds)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), cardSeqIds);
        }

        /// <summary>
        /// SkipBreakTimeCheck names one card, SkipBreakTimeCheckAll names none, and SkipBreakTime
        /// takes a list of cards.
        /// </summary>
        public static RpcCommand SkipBreakTimeCheck(int card_seq_id)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), card_seq_id);
        }

        public static RpcCommand SkipBreakTimeCheckAll()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand SkipBreakTime(int[] card_seq_ids)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), card_seq_ids);
        }

        public static RpcCommand GetMenBathTop()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// ListenStaffTalk and ListenStaffTalkFinish send the same msg_group_id, so the finish call
        /// names the same group as the one started.
        /// </summary>
        public static RpcCommand ListenStaffTalk(int msg_group_id)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), msg_group_id);
        }

        public static RpcCommand ListenStaffTalkFinish(int msg_group_id)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), msg_group_id);
        }

        public static RpcCommand RivalTalk()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand RivalTalkFinish()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand MonsterPresent()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }
    }
}
