/*
 * Builds RpcCommand objects for an event's shop and effect calls. Each method passes
 * MethodBase.GetCurrentMethod and its parameters, in declared order, to the inherited
 * GenerateCommandAuto and returns the result without adding anything.
 */
using System.Reflection;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Queries;
using Brirezo.Services;
using Or;
using Or.Serialization;

namespace Brirezo.Commands {
    public class Event17010101 : Command {
        public static RpcCommand SaveEnterLog()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand Get()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// Unlike the Buy factories in the other event classes, this one attaches no success
        /// handler of its own. itemShopId, quantity and the assumedResource dictionary are simply
        /// forwarded.
        /// </summary>
        public static RpcCommand Buy(int itemShopId, int quantity, JsonDictionary assumedResource)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), itemShopId, quantity, assumedResource);
        }

        /// <summary>
        /// Only itemShopId is sent, so the list is asked for one shop at a time.
        /// </summary>
        public static RpcCommand GetLineupGoodsNameList(int itemShopId)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), itemShopId);
        }

        public static RpcCommand BuyTemple()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand SetEffect()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// quantity is forwarded as given, with no range check.
        /// </summary>
        public static RpcCommand HangDownOil(int quantity)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod(), quantity);
        }
    }
}
