/*
 * Static factories that turn a raw battle JSON entry into a CommandEffect: each builds a Hashtable
 * of effect keys and converts it with ToJson. All three set break_type to none and copy chara as
 * the source; the hit effect keeps a given `to` target, while the other two use chara as the
 * target as well.
 */
using System.Collections;
using Brirezo.Battle.Commands;
using Brirezo.Battle.Extensions;

namespace Brirezo.Battle.Helpers
{
    public class CommandHelper
    {
        public static CommandEffect CreateBadStateEffectCommand(Or.Serialization.JsonDictionary raw, string state)
        {
            var commandRaw = new Hashtable();
            commandRaw.Add("break_type", "none");
            commandRaw.Add("effect_type", "bad_states");
            commandRaw.Add("effect_name", state);
            commandRaw.Add("chara", raw["chara"]);
            commandRaw.Add("to", raw["chara"]);
            // The sound name comes from Rules and is based on the state name.
            commandRaw.Add("sound_name", Rules.GetBadStateSoundName(state));

            return new CommandEffect(commandRaw.ToJson());
        }

        public static CommandEffect CreateDamageEffectCommand(Or.Serialization.JsonDictionary raw)
        {
            // A missing flag counts as false, so raw data only needs to carry the flags that are
            // set.
            bool critical = raw.ContainsKey("critical") && (bool)raw["critical"];
            bool continuous = raw.ContainsKey("continuous") && (bool)raw["continuous"];
            bool isProtect = raw.ContainsKey("protect") && (bool)raw["protect"];
            string kind = critical ? "critical" : "damage";

            // Later lines override earlier ones: critical alone gives critical, continuous with
            // critical gives continuousCritical, and protect replaces both, so protect with
            // continuous gives protectContinuous and protect with critical alone gives
            // protectDamage.
            kind = continuous ? (critical ? "continuousCritical" : "continuous") : kind;
            kind = isProtect ? (continuous ? "protectContinuous" : "protectDamage") : kind;

            var commandRaw = new Hashtable();
            commandRaw.Add("break_type", "none");
            commandRaw.Add("effect_type", "damage");
            commandRaw.Add("value", raw["value"]);
            commandRaw.Add("chara", raw["chara"]);
            commandRaw.Add("to", raw["chara"]);
            // "critical" is set from the computed flag.
            commandRaw.Add("critical", critical);
            commandRaw.Add("number_type", kind);
            // reduce is null when the entry names no protector.
            commandRaw.Add("reduce", raw.ContainsKey("protector") ? raw["protector"] : null);

            return new CommandEffect(commandRaw.ToJson());
        }

        public static CommandEffect CreateHitEffectCommand(Or.Serialization.JsonDictionary raw)
        {
            var commandRaw = new Hashtable();
            commandRaw.Add("break_type", "none");
            // Missing effect_type and blend_mode default to unit and normal.
            commandRaw.Add("effect_type", raw.ContainsKey("effect_type") ? (string)raw["effect_type"] : "unit");
            commandRaw.Add("effect_name", raw["effect_name"]);
            commandRaw.Add("blend_mode", raw.ContainsKey("blend_mode") ? (string)raw["blend_mode"] : "normal");
            commandRaw.Add("chara", raw["chara"]);
            // The effect hits the chara itself unless raw names a separate `to` target.
            commandRaw.Add("to", raw.ContainsKey("to") ? raw["to"] : raw["chara"]);
            commandRaw.Add("critical", raw.ContainsKey("critical") && (bool)raw["critical"]);

            return new CommandEffect(commandRaw.ToJson());
        }
    }
}
