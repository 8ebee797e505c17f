/*
 * Static helpers that choose which left-side slots count as live and build slot-dependent motion
 * names. Each slot query keeps every LargeBossBattleUnit plus the parts that pass its own test. It
 * returns their slot numbers sorted ascending, and GenerateMotionName joins them into a prefix.
 */
using System.Linq;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Queries;
using Or.Serialization;
using Or.DI;

namespace Brirezo.Battle
{
    public class LargeBossHelper
    {
        public static int[] GetLiveSlots(BattleUnit[] units)
        {
            var results = System.Array.FindAll(units, i =>
            {
                // Tests playDeathAnimation, whereas GetCurrentLiveSlots tests
                // playedDeathAnimation.
                return i is LargeBossBattleUnit || (!i.isDeath && !i.model.playDeathAnimation);
            });
            var slots = System.Array.ConvertAll(results, i => i.slot);
            System.Array.Sort(slots);
            return slots;
        }

        public static int[] GetCurrentLiveSlots(BattleUnit[] units)
        {
            var results = System.Array.FindAll(units, i =>
            {
                return i is LargeBossBattleUnit || (!i.isDeath && !i.model.playedDeathAnimation);
            });
            var slots = System.Array.ConvertAll(results, i => i.slot);
            System.Array.Sort(slots);
            return slots;
        }

        public static int[] GetCurrentLiveSlotsDestruct(BattleUnit[] units)
        {
            var results = System.Array.FindAll(units, i =>
            {
                // Ignores isDeath: a dead part still counts until its death animation has been
                // played.
                return i is LargeBossBattleUnit || !i.model.playedDeathAnimation;
            });
            var slots = System.Array.ConvertAll(results, i => i.slot);
            System.Array.Sort(slots);
            return slots;
        }

        public static string GenerateMotionName(string motionName, int[] slots, Unit unit = null)
        {
            if (unit != null)
            {
                var jobAnimations = Container.Get<MasterService>().Get<JobAnimations>()
                    .rows.Find(i => i.jobId == (int)unit.jobId);
                var key = MotionFactory.MotionNameToJobAnimationKey(motionName);
                var animation = jobAnimations.animations.Find(i => i.key == key);
                // Animations with dependbreaking 0 keep the plain name; no unit or a missing
                // master entry falls through to the prefixed form.
                if (animation != null && animation.dependbreaking == 0)
                {
                    return motionName;
                }
            }
            // Example: slots [3, 1, 2] arrive sorted as [1, 2, 3], giving "123_attack" for attack.
            var result = string.Join("", System.Array.ConvertAll(slots, i => i.ToString()));
            return result + "_" + motionName;
        }
    }
}
