/*
 * Fades the full-screen overlay in or out over a number of frames, hiding the chat first. The
 * overlay's current alpha picks the direction. The command finishes from the fade's completion
 * callback.
 */
using Brirezo.Talk.Commands;
using Brirezo.Talk.Core;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandFade : Command
    {
        readonly Color m_color = Color.black;

        public TalkCommandFade(JsonDictionary raw) : base(raw)
        {
            m_breakType = BREAKTYPE_AUTO;
            // The default is 12 frames. At the 30 frames per second the division below uses, that
            // is 0.4 seconds.
            m_frameMax = raw.ContainsKey("fade") ? (int)raw["fade"] : 12;
            if (raw.ContainsKey("color"))
            {
                // Only "white" changes the color; any other value keeps black.
                switch (raw["color"].ToString())
                {
                    case "white":
                        m_color = Color.white;
                        break;
                }
            }
        }

        protected override void OnInitialize()
        {
            Command.engine.chat.Hide();
            // A visible overlay fades to clear, and a clear one fades to opaque.
            float alpha = Command.engine.screenOverlay.a > 0 ? 0f : 1f;
            Command.engine.screenOverlay.FadeTo(alpha, m_frameMax / 30f, m_color, () =>
            {
                Finish();
            });
        }
    }
}
