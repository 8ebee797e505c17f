/*
 * Plays a one-shot effect and finishes when the effect reports it is done. The constructor creates
 * the effect from effect_name, used for both name arguments, and from blend. OnInitialize starts
 * the effect and OnUpdate polls isFinish.
 */
using Brirezo.Battle;
using Brirezo.Talk.Core;
using Brirezo.Views;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandEffect : Command
    {
        Effect m_effect;

        public TalkCommandEffect(JsonDictionary raw) : base(raw)
        {
            m_effect = TalkAction.CreateEffect((string)raw["effect_name"], (string)raw["effect_name"], true, "BattleEffect", (string)raw["blend"]);
        }

        protected override void OnInitialize()
        {
            m_effect.PlayOnce();
        }

        protected override void OnUpdate()
        {
            if (m_effect.isFinish)
            {
                Finish();
            }
        }
    }
}
