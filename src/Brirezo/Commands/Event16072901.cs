/*
 * Builds RpcCommand objects for an event's baking calls. Every method hands
 * MethodBase.GetCurrentMethod and its parameters, in declared order, to the inherited
 * GenerateCommandAuto and returns what it builds. Nothing is stored or validated, so ids,
 * quantities and fuel amounts reach the command exactly as given. Every per-grill call (Check*,
 * Set*, Skip* and FinishBaked) takes grill_id as its first argument.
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
    public class Event16072901 : Command {
        /// <summary>
        /// Takes no parameters, so the command carries only this method's reflection info.
        /// </summary>
        public static RpcCommand SaveEnterLog()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand Get()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand GetBakeMaterialItemsAll()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand GetBakeSupplyItemsAll()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// part is forwarded unchecked, so any int, including zero or a negative value, reaches the
        /// command.
        /// </summary>
        public static RpcCommand GetBakeEquipmentsAtPart(int part)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), part);
        }

        /// <summary>
        /// CheckBakeItem and SetGrillItem share the order grill_id, item_id, quantity. All three
        /// are int, so callers swapping two of them would not be caught by the compiler.
        /// </summary>
        public static RpcCommand CheckBakeItem(int grill_id, int item_id, int quantity)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), grill_id, item_id, quantity);
        }

        /// <summary>
        /// Equipment is named by equipment_seq_id rather than an item id. This Check/Set pair also
        /// takes the same two ints in the same order.
        /// </summary>
        public static RpcCommand CheckBakeEquipment(int grill_id, int equipment_seq_id)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), grill_id, equipment_seq_id);
        }

        /// <summary>
        /// The magic-stone calls carry only grill_id, so no item or quantity is sent with them.
        /// </summary>
        public static RpcCommand CheckBakeMagicStone(int grill_id)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), grill_id);
        }

        public static RpcCommand SetGrillItem(int grill_id, int item_id, int quantity)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), grill_id, item_id, quantity);
        }

        public static RpcCommand SetGrillEquipment(int grill_id, int equipment_seq_id)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), grill_id, equipment_seq_id);
        }

        public static RpcCommand SetGrillMagicStone(int grill_id)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), grill_id);
        }

        public static RpcCommand FinishBaked(int grill_id)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), grill_id);
        }

        /// <summary>
        /// The three Skip calls differ only in the method info sent. Each forwards just grill_id.
        /// </summary>
        public static RpcCommand SkipBakeCheck(int grill_id)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), grill_id);
        }

        public static RpcCommand SkipBakeUseItem(int grill_id)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), grill_id);
        }

        public static RpcCommand SkipBakeUseMagicStone(int grill_id)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), grill_id);
        }

        /// <summary>
        /// fuel_cost is forwarded as given and is not compared with any balance here.
        /// </summary>
        public static RpcCommand AddFuel(int fuel_cost)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), fuel_cost);
        }
    }
}
