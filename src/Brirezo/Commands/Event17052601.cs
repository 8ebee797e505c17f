/*
 * Builds RpcCommand objects for an event covering herb harvest, levelling, fuel, shipment quests
 * and presents. Each method passes MethodBase.GetCurrentMethod and its parameters, in declared
 * order, to the inherited GenerateCommandAuto and returns the result. No method stores state,
 * checks input or adds callbacks.
 */
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Queries;
using Brirezo.Services;
using Or;
using Or.Serialization;

namespace Brirezo.Commands {
    public class Event17052601 : Command {
        public static RpcCommand SaveEnterLog()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand Get()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand HerbHarvest()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// GetNextLevelData and Levelup take the same type value, so a caller can query a level and
        /// then raise it with one argument.
        /// </summary>
        public static RpcCommand GetNextLevelData( int type )
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), type);
        }

        public static RpcCommand Levelup( int type )
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), type);
        }

        /// <summary>
        /// herb_count is forwarded unchecked, while AddMaxFuel sends no amount at all.
        /// </summary>
        public static RpcCommand AddFuel( int herb_count )
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), herb_count);
        }

        public static RpcCommand AddMaxFuel()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand GetShipmentQuestList()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// Arguments go in declared order: chapter_id, stage_id, deck_index, skip, needResource,
        /// prizeResource. When omitted, the two dictionaries default to null and are forwarded as
        /// null.
        /// </summary>
        public static RpcCommand ShipmentQuestEnter( int chapter_id, int stage_id, int deck_index, bool skip, Dictionary<string, int> needResource = null, Dictionary<string, int> prizeResource = null)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), chapter_id, stage_id, deck_index, skip, needResource, prizeResource);
        }

        public static RpcCommand GetRareShipmentOpenMessage()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// SetRareShipmentQuest and GetRareShipmentQuest take no parameters, so only the method
        /// info differs between them.
        /// </summary>
        public static RpcCommand SetRareShipmentQuest()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand GetRareShipmentQuest()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// quest_id is the only value sent.
        /// </summary>
        public static RpcCommand QuestResetNews ( int quest_id )
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), quest_id);
        }

        public static RpcCommand RukaPresent()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand MonsterPresent()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }
    }
}
