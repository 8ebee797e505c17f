/*
 * Battle command that plays a named motion on one unit, optionally with a sound, and finishes when
 * the unit raises CompleteAnimationEvent. The animation is queued for loading in the constructor,
 * and the unit is fetched again at initialization. With a manual break type no handler is
 * attached, so this command never calls Finish itself.
 */
using UnityEngine;
using System;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Brirezo.Battle.InnerCommands;
using Brirezo.Battle.Extensions;
using Brirezo.Battle.Helpers;
using Brirezo.Components;
using Random = UnityEngine.Random;

namespace Brirezo.Battle.Commands {
    public class CommandAnimation : Core.Command {
        private readonly int m_charaIndex;
        private readonly string m_animationName;
        private readonly string m_soundName;
        private readonly int m_startFrame;
        private BattleUnit m_unit;

        public CommandAnimation(Or.Serialization.JsonDictionary raw) : base(raw) {
            m_charaIndex = (int)raw["chara"];
            m_animationName = (string)raw["animation_name"];
            var unit = engine.unitManager.Get(m_charaIndex);
            engine.resources.AddLoadUri(unit.model, unit.side, new string[] { m_animationName });
            m_soundName = raw.ContainsKey("sound_name") == false ? string.Empty : (string)raw["sound_name"];
            // The raw start_frame is halved with integer division, so 7 becomes frame 3; a missing
            // key gives 0.
            m_startFrame = raw.ContainsKey("start_frame") == false ? 0 : (int)raw["start_frame"] / 2;
        }

        protected override void OnDispose() {
            if (m_unit != null) {
                m_unit.CompleteAnimationEvent -= OnCompleteAnimation;
            }
            m_unit = null;
        }

        protected override void OnInitialize() {
            m_unit = engine.unitManager.Get(m_charaIndex);
            if (string.IsNullOrEmpty(m_soundName) == false) {
                engine.resources.LoadAndPlaySound(m_soundName);
            }
            m_unit.PlayMotion(m_animationName, m_startFrame);
            if (m_breakType != BREAKTYPE_MANUAL) {
                m_unit.CompleteAnimationEvent += OnCompleteAnimation;
            }
        }

        private void OnCompleteAnimation() {
            // Detaching before Finish stops a later completion of the same unit's animation from
            // finishing this command twice; OnDispose detaches as well when no completion arrived.
            m_unit.CompleteAnimationEvent -= OnCompleteAnimation;
            Finish();
        }
    }
}
