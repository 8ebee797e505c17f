/*
 * Builds the RPC commands for quest chapters, stages, entering, battle rounds and retries. Each
 * method passes its own MethodBase and its arguments to GenerateCommandAuto. The Enter methods
 * come in overload pairs whose argument lists differ, and Retry and RecoverVitality attach
 * handlers that report magic spend to MetapsService.
 */
using System.Collections.Generic;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    public class Quest : Command
    {
        /// <summary>
        /// The arguments go in the order limit, then offset.
        /// </summary>
        public static RpcCommand MainChapters(int limit, int offset) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), limit, offset); }
        public static RpcCommand GetMainChaptersCount() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand IsChallenger() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand MainStages(int chapter_id) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), chapter_id); }
        public static RpcCommand SpecialChapters() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand SpecialStages(int special_quest_id) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), special_quest_id); }
        public static RpcCommand Labyrinths() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand HasCharacters() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand Characters() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand CharacterStages(int card_id) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), card_id); }
        /// <summary>
        /// This six-argument overload also sends needResource and prizeResource, which are null
        /// when omitted. C# picks it only when at least one dictionary is given: MainEnter(1, 2, 0,
        /// true) matches the four-argument overload without filling any optional parameter, and
        /// overload resolution prefers that.
        /// </summary>
        public static RpcCommand MainEnter(int chapter_id, int stage_id, int deck_index, bool skip, Dictionary<string, int> needResource = null, Dictionary<string, int> prizeResource = null) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), chapter_id, stage_id, deck_index, skip, needResource, prizeResource); }
        /// <summary>
        /// Because skip has a default, MainEnter(1, 2, 0) can only bind here, and it sends skip as
        /// false. This overload's MethodBase differs from the six-argument one, so
        /// GenerateCommandAuto receives four values rather than six.
        /// </summary>
        public static RpcCommand MainEnter(int chapter_id, int stage_id, int deck_index, bool skip = false) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), chapter_id, stage_id, deck_index, skip); }
        public static RpcCommand SpecialEnter(int chapter_id, int stage_id, int deck_index, bool skip, Dictionary<string, int> needResource = null, Dictionary<string, int> prizeResource = null) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), chapter_id, stage_id, deck_index, skip, needResource, prizeResource); }
        public static RpcCommand SpecialEnter(int chapter_id, int stage_id, int deck_index, bool skip = false) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), chapter_id, stage_id, deck_index, skip); }
        /// <summary>
        /// Labyrinths take no stage id, so the two overloads send five or three values. The same
        /// resolution rule as MainEnter decides which one runs.
        /// </summary>
        public static RpcCommand LabyrinthEnter(int labyrinth_id, int deck_index, bool skip, Dictionary<string, int> needResource = null, Dictionary<string, int> prizeResource = null) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), labyrinth_id, deck_index, skip, needResource, prizeResource); }
        public static RpcCommand LabyrinthEnter(int labyrinth_id, int deck_index, bool skip = false) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), labyrinth_id, deck_index, skip); }
        public static RpcCommand CharacterEnter(int card_id, int stage_id, int deck_index, bool skip, Dictionary<string, int> needResource = null, Dictionary<string, int> prizeResource = null) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), card_id, stage_id, deck_index, skip, needResource, prizeResource); }
        /// <summary>
        /// Here skip has no default, so CharacterEnter(c, s, d) with three arguments fits neither
        /// overload and does not compile.
        /// </summary>
        public static RpcCommand CharacterEnter(int card_id, int stage_id, int deck_index, bool skip) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), card_id, stage_id, deck_index, skip); }
        /// <summary>
        /// forceSkip defaults to false, so Next(7) sends 7 and false.
        /// </summary>
        public static RpcCommand Next(int scene_id, bool forceSkip = false) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), scene_id, forceSkip); }
        public static RpcCommand Finish() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GiveUp() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand HasQuest() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand GetQuest() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand Restore() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand Battle(int current) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), current); }
        public static RpcCommand StartRound() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand EndRound() { return GenerateCommandAuto(MethodBase.GetCurrentMethod()); }
        public static RpcCommand PlayerSkill(int player_skill_id, int index) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), player_skill_id, index); }
        /// <summary>
        /// needMagic is not sent to the server; it is used only for tracking. Using += keeps any
        /// handler already on the command.
        /// </summary>
        public static RpcCommand Retry(int needMagic) {
            var cmd = GenerateCommandAuto(MethodBase.GetCurrentMethod());
            // The spend is tracked on every success callback without looking at result, so
            // Retry(30) reports 30 under "retry:magic".
            cmd.onSucceed += (result) =>
            {
                var metaps = Or.DI.Container.Get<Brirezo.Services.MetapsService>();
                metaps.TrackSpend("quest", "retry:magic", needMagic);
            };
            return cmd;
        }
        public static RpcCommand RecoverVitality(int needMagic) {
            var cmd = GenerateCommandAuto(MethodBase.GetCurrentMethod());
            // This follows the same pattern as Retry: the server gets no arguments, and needMagic
            // (for example 10) is reported under "recover_vitality:magic" whenever onSucceed
            // fires.
            cmd.onSucceed += (result) =>
            {
                var metaps = Or.DI.Container.Get<Brirezo.Services.MetapsService>();
                metaps.TrackSpend("quest", "recover_vitality:magic", needMagic);
            };
            return cmd;
        }
    }
}
