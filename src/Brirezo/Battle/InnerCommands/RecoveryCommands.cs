/*
 * Groups one heal into a command set: a CommandRecovery always, then a recovery number when value
 * is positive, then a heal visual when effect_name is present, in that Entry order. Both effect
 * JSONs take break_type from raw, or BREAKTYPE_AUTO when raw has none.
 */
using Or.Serialization;
using Brirezo.Battle.Commands;
using Brirezo.Battle.Extensions;

namespace Brirezo.Battle.InnerCommands
{
    public class RecoveryCommands : CommandSet
    {
        public RecoveryCommands(JsonDictionary raw)
            : base(raw)
        {
            Entry(
                new CommandRecovery(raw)
            );
            // A value of zero or less, or no value key, shows no number.
            if (raw.ContainsKey("value") && (int)raw["value"] > 0)
            {
                JsonDictionary effectJson = CreateRecoveryEffectJson(raw);
                Entry(
                    new CommandEffect(effectJson)
                );
            }
            if (raw.ContainsKey("effect_name"))
            {
                JsonDictionary healJson = CreateRecoveryHealJson(raw);
                if (raw.ContainsKey("to"))
                {
                    // `to` is copied only when raw has one, since CreateRecoveryHealJson never
                    // sets it.
                    healJson.AddObject("to", raw["to"]);
                }
                Entry(
                    new CommandEffect(healJson)
                );
            }
        }

        private JsonDictionary CreateRecoveryEffectJson(JsonDictionary raw)
        {
            var hash = new System.Collections.Hashtable();
            hash.Add("break_type", raw.ContainsKey("break_type") ? (string)raw["break_type"] : BREAKTYPE_AUTO);
            hash.Add("effect_type", "damage");
            hash.Add("number_type", "recovery");
            hash.Add("value", raw["value"]);
            hash.Add("chara", raw["chara"]);
            return hash.ToJson();
        }

        private JsonDictionary CreateRecoveryHealJson(JsonDictionary raw)
        {
            var hash = new System.Collections.Hashtable();
            hash.Add("break_type", raw.ContainsKey("break_type") ? (string)raw["break_type"] : BREAKTYPE_AUTO);
            hash.Add("effect_type", raw.ContainsKey("effect_type") ? (string)raw["effect_type"] : "unit");
            hash.Add("effect_name", raw["effect_name"]);
            // blend_mode is copied with no default, unlike effect_type, so raw with an effect_name
            // should carry it.
            hash.Add("blend_mode", raw["blend_mode"]);
            hash.Add("chara", raw["chara"]);
            return hash.ToJson();
        }
    }
}
