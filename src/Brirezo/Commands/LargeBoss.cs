/*
 * Builds the RPC commands for large boss play, decks, vitality and equipment. Each method hands
 * its own MethodBase and its arguments to GenerateCommandAuto and returns that command unchanged;
 * none of them add a success handler. Renaming a method or reordering its parameters changes what
 * GenerateCommandAuto receives.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    public class LargeBoss : Command
    {
        public static RpcCommand Get() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        /// <summary>
        /// The ids and deck_index are sent as long, and item_ids is passed as the array itself, in
        /// the order given.
        /// </summary>
        public static RpcCommand Enter(long large_boss_id, long deck_index, long[] item_ids) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), large_boss_id, deck_index, item_ids); }
        public static RpcCommand Next() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand Finish() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GiveUp() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand Exists() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand Restore() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GetDecks() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        /// <summary>
        /// StartRound sends the deck index again as its only argument.
        /// </summary>
        public static RpcCommand StartRound(long deck_index) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), deck_index); }
        public static RpcCommand EndRound() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand PlayerSkill(long player_skill_id, long index) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), player_skill_id, index); }
        /// <summary>
        /// This RecoverVitality takes no argument and attaches no handler, so no magic spend is
        /// tracked for it, unlike Quest.RecoverVitality.
        /// </summary>
        public static RpcCommand RecoverVitality() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        /// <summary>
        /// Unlike Enter, this method takes the boss id as an int, so callers that hold a long id
        /// must convert it.
        /// </summary>
        public static RpcCommand EventStart(int large_boss_id) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), large_boss_id); }
        public static RpcCommand GetEquipmentNotice() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand DeleteEquipmentNotice() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        /// <summary>
        /// The three values are sent in this order: equipment id, growth type id, boss level.
        /// </summary>
        public static RpcCommand SetEquipment(int equipment_id, int growth_type_id, int large_boss_level) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), equipment_id, growth_type_id, large_boss_level); }
        public static RpcCommand GrowEquipment(int large_boss_level) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), large_boss_level); }
        public static RpcCommand EventFinish() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand CloseSeason() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand RerollEquipment() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        /// <summary>
        /// Both save choices send a bool. ChoiceFinishEquipmentSave pairs it with an equipment id,
        /// while this method sends the bool alone.
        /// </summary>
        public static RpcCommand ChoiceEquipmentSave(bool save) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), save); }
        public static RpcCommand GetFinishEquipments() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand ChoiceFinishEquipmentSave(int equipment_id, bool save_type) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), equipment_id, save_type); }
    }
}
