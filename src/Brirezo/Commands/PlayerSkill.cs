/*
 * Builds the player skill RPC commands: listing skills for quests and large bosses, and reading,
 * setting or clearing quest slots.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    public class PlayerSkill : Command
    {
        public static RpcCommand GetAll() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GetQuest() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GetLargeBoss() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GetQuestSlots() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        /// <summary>
        /// The slot number goes first and the skill id second. UnsetQuestSlot sends the slot alone.
        /// </summary>
        public static RpcCommand SetQuestSlot(int slot, int playerSkillId) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), slot, playerSkillId); }
        public static RpcCommand UnsetQuestSlot(int slot) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), slot); }
    }
}
