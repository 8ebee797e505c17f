/*
 * Command that plays a cut motion on one unit with an optional sound and finishes on the unit's
 * CompleteAnimationEvent unless its break type is manual. The animation is queued for loading at
 * construction, and the start frame comes from cell_frame as given, defaulting to 0.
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
    public class CommandCut : Core.Command {
        private readonly int m_charaIndex;
        private readonly string m_animationName;
        private readonly string m_soundName;
        private readonly int m_startFrame;
        private BattleUnit m_unit;

        public CommandCut(Or.Serialization.JsonDictionary raw) : base(raw) {
            m_charaIndex = (int)raw["chara"];
            m_animationName = (string)raw["animation_name"];
            var unit = engine.unitManager.Get(m_charaIndex);
            engine.resources.AddLoadUri(unit.model, unit.side, new string[] { m_animationName });
            m_soundName = raw.ContainsKey("sound_name") == false ? string.Empty : (string)raw["sound_name"];
            m_startFrame = raw.ContainsKey("cell_frame") == false ? 0 : (int)raw["cell_frame"];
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
            if (m_breakType != BREAKTYPE_MANUAL) {
                // The handler is attached before PlayCutMotion starts, so a completion raised
                // during that call is still caught.
                m_unit.CompleteAnimationEvent += OnCompleteAnimation;
            }
            m_unit.PlayCutMotion(m_animationName, m_startFrame);
        }

        private void OnCompleteAnimation() {
            // Detaching first keeps a second completion from calling Finish again; OnDispose also
            // detaches when no completion arrived.
            m_unit.CompleteAnimationEvent -= OnCompleteAnimation;
            Finish();
        }
    }
}
