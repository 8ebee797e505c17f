/*
 * Builds the quest book RPC commands for browsing main, character and event chapters and stages,
 * unlocking event stages, and entering or advancing a quest by id. Every method returns the
 * generated command without attaching a success handler.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    public class QuestBook : Command
    {
        public static RpcCommand Top() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GetMainChapters() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GetMainStages(int chapter_id) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), chapter_id); }
        public static RpcCommand GetCharacters() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GetCharacterStages(int card_id) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), card_id); }
        public static RpcCommand EventYears() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GetEventChapters(int year) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), year); }
        public static RpcCommand GetEventStages(int special_quest_id) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), special_quest_id); }
        public static RpcCommand GetEventUnlockItem() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        /// <summary>
        /// stage_ids is passed as the int array itself, not wrapped in an ArrayList as
        /// Resource.GetShopLineup does.
        /// </summary>
        public static RpcCommand Unlock(int special_quest_id, int[] stage_ids) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), special_quest_id, stage_ids); }
        public static RpcCommand Enter(int quest_id) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), quest_id); }
        /// <summary>
        /// Unlike Quest.Next, this sends the quest id along with the scene id, and it has no skip
        /// flag.
        /// </summary>
        public static RpcCommand Next(int quest_id, int scene_id) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), quest_id, scene_id); }
    }
}
