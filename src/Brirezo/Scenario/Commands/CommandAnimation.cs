/*
 * Plays a named motion on one battle unit during a scenario, with an optional sound. The
 * constructor already looks up the unit to queue the animation resource, so units must be
 * registered before the command is built. Playback starts on the first update. The command
 * finishes when the unit reports the animation complete or, for manual break type, when the base
 * frame count runs out.
 */
using Brirezo.Battle;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Scenario.Commands
{
    /// <summary>
    /// キャラアニメーションスクリプト
    /// </summary>
    public class CommandAnimation : Core.Command
    {
        private readonly int m_charaIndex;

        private readonly string m_animationName;

        private readonly string m_soundName;

        private readonly int m_startFrame;

        private BattleUnit m_unit;

        public CommandAnimation(JsonDictionary raw) : base(raw)
        {
            Debug.Log("animation");
            m_charaIndex = (int)raw["chara"];
            m_animationName = (string)raw["animation_name"];

            {
                var unit = engine.unitManager.Get(m_charaIndex);
                // ここらへんゴリ押しのコードだが、Fairyの可変をリソースマネージャで管理するには機能追加する必要あり
                engine.resources.AddLoadUri(unit.model, unit.side, m_animationName);
            }

            m_soundName = !raw.ContainsKey("sound_name") ? string.Empty : (string)raw["sound_name"];
            // Halved with integer division, so a start_frame of 25 becomes 12.
            m_startFrame = !raw.ContainsKey("start_frame") ? 0 : (int)raw["start_frame"] / 2;
        }

        protected override void OnDispose()
        {
            if (m_unit != null)
            {
                m_unit.CompleteAnimationEvent -= OnCompleteAnimation;
            }
            m_unit = null;
        }

        protected override void OnInitialize()
        {
Debug.Log("ScenarioCommandAnimation");
            m_unit = engine.unitManager.Get(m_charaIndex);

            if (!string.IsNullOrEmpty(m_soundName))
            {
                engine.resources.LoadAndPlaySound(m_soundName);
            }

            m_unit.PlayMotion(m_animationName, m_startFrame);

            // Manual commands end through the base frame counter instead, so they skip the
            // completion handler.
            if (m_breakType != BREAKTYPE_MANUAL)
            {
                m_unit.CompleteAnimationEvent += OnCompleteAnimation;
            }
        }

        private void OnCompleteAnimation()
        {
            // Unhooked before Finish so that a later completion cannot finish the command again.
            // OnDispose unhooks as well.
            m_unit.CompleteAnimationEvent -= OnCompleteAnimation;

            Finish();
        }
    }
}
