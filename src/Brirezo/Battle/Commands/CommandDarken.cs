/*
 * Command that dims the background and every unit not listed in charas toward a lightness of 1
 * minus value. It does so at once when the frame count is zero and otherwise step by step with the
 * command's ratio. Target indices may arrive as a JSON array of ints or as a dictionary whose
 * values are numeric strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Brirezo.Battle.InnerCommands;
using Brirezo.Battle.Extensions;
using Brirezo.Battle.Helpers;
using Brirezo.Components;
using Random = UnityEngine.Random;

namespace Brirezo.Battle.Commands {
    public class CommandDarken : Core.Command {
        private readonly List<BattleUnit> m_nonTargets = new List<BattleUnit>();
        private readonly float m_value;

        public CommandDarken(Or.Serialization.JsonDictionary raw) : base(raw) {
            // Turns a darkness amount into a lightness: value 0.3 gives 0.7, used as the grey
            // level for units and background.
            m_value = 1f - (float)raw["value"];
            if (raw.ContainsKey("charas")) {
                var json = raw["charas"];
                List<int> targets = null;
                if (json.IsCollection) {
                    targets = ((Or.Serialization.JsonCollection)json).ConvertAll<int>(item => (int)item);
                } else if (json.IsDictionary) {
                    targets = ((Or.Serialization.JsonDictionary)json).Values.ToList().ConvertAll<int>(item => int.Parse((string)item));
                }
                var units = engine.unitManager.GetAll();
                // Indices are positions in unitManager.GetAll(), so a unit is left unchanged only
                // if its array index appears in charas; with no charas key only the background
                // changes.
                for (var i = 0; i < units.Length; i++) {
                    if (targets.Contains(i) == false) {
                        m_nonTargets.Add(units[i]);
                    }
                }
            }
        }

        protected override void OnDispose() {
            m_nonTargets.Clear();
        }

        protected override void OnInitialize() {
            if (m_frameMax == 0f) {
                ChangeLightness(m_value);
                Finish();
            }
        }

        protected override void OnUpdate() {
            var current = 0f;
            // The start is re-read from the background's red channel on each update and lerped
            // toward m_value, so progress compounds; ratio 0 holds the current value and ratio 1
            // lands on m_value.
            if (ratio <= 0f) {
                current = engine.background.color.r;
            } else {
                current = Mathf.Lerp(engine.background.color.r, m_value, ratio);
            }
            ChangeLightness(current);
        }

        private void ChangeLightness(float lightness) {
            ChangeUnitsColor(m_nonTargets, lightness);
            engine.background.color = new Color(lightness, lightness, lightness);
        }

        private void ChangeUnitsColor(List<BattleUnit> units, float lightness) {
            units.ForEach(i => {
                i.ChangeLightness(lightness);
            });
        }
    }
}
