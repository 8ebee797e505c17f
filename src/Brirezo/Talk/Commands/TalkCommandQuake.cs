/*
 * Shakes the background by value times 4 on both axes for m_frameMax / 30 seconds using iTween. It
 * finishes immediately without waiting for the shake to end.
 */
using Brirezo.Talk.Core;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandQuake : Command
    {
        readonly float m_rangeX;
        readonly float m_rangeY;

        public TalkCommandQuake(JsonDictionary raw) : base(raw)
        {
            // For example, a value of 2 gives a shake range of 8 on each axis.
            m_rangeX = (int)raw["value"] * 4;
            m_rangeY = (int)raw["value"] * 4;
        }

        protected override void OnInitialize()
        {
            // Reset stops any running tween on the background and moves it back to the origin, so
            // a new shake does not start from an offset left by an earlier one.
            Reset();
            iTween.ShakePosition(Command.engine.background.gameObject, new Vector3(m_rangeX, m_rangeY, 0f), m_frameMax / 30f);
            Finish();
        }

        void Reset()
        {
            iTween.Stop(Command.engine.background.gameObject);
            Command.engine.background.transform.position = Vector2.zero;
        }
    }
}
