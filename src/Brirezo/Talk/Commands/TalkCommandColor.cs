/*
 * Applies a color matrix to parts of the talk scene. The constructor scales a flat list of numbers
 * by 1/255 and copies nine of them into the upper-left 3x3 of an identity matrix. Initialization
 * hands the matrix to the background or the chat view, or both, depending on the target string,
 * then finishes.
 */
using Brirezo.Talk.Commands;
using Brirezo.Talk.Core;
using Or.Serialization;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandColor : Command
    {
        readonly string m_target;
        readonly Matrix4x4 m_matrix = Matrix4x4.identity;

        public TalkCommandColor(JsonDictionary raw) : base(raw)
        {
            var matrix = (JsonCollection)raw["matrix"];
            var matrixData = new List<float>();
            for (var i = 0; i < matrix.Count; ++i)
            {
                // An input of 255 becomes 1.0, so 255 on the diagonal leaves that channel
                // unchanged.
                matrixData.Add((float)matrix[i] / 255f);
            }

            // The list is read in rows of five, skipping the fifth column and the fourth row.
            // Entries 0-2, 5-7 and 10-12 fill matrix rows 0-2, so the input needs at least 13
            // values.
            m_matrix.m00 = matrixData[0];
            m_matrix.m01 = matrixData[1];
            m_matrix.m02 = matrixData[2];
            m_matrix.m10 = matrixData[5];
            m_matrix.m11 = matrixData[6];
            m_matrix.m12 = matrixData[7];
            m_matrix.m20 = matrixData[10];
            m_matrix.m21 = matrixData[11];
            m_matrix.m22 = matrixData[12];

            m_target = (string)raw["target"];
        }

        protected override void OnInitialize()
        {
            // "all" matches every branch. A target not listed in any branch applies nothing, but
            // the command still finishes.
            if (Array.IndexOf(new string[] { "all", "field", "background" }, m_target) >= 0)
            {
                Command.engine.background.SetColorMatrix(m_matrix);
            }

            if (Array.IndexOf(new string[] { "all", "emotion" }, m_target) >= 0)
            {
            }

            if (Array.IndexOf(new string[] { "all", "chara" }, m_target) >= 0)
            {
                Command.engine.chat.SetColorMatrix(m_matrix);
            }

            Finish();
        }
    }
}
