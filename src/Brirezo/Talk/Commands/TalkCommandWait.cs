/*
 * Waits a number of frames. It finishes during construction when m_frameMax is zero. Otherwise it
 * finishes on the first update in which m_frameCount has reached m_frameMax.
 */
using Brirezo.Talk.Core;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandWait : Command
    {
        public TalkCommandWait(JsonDictionary raw) : base(raw)
        {
            if (m_frameMax == 0)
            {
                this.Finish();
            }
        }

        protected override void OnUpdate()
        {
            if (this.m_frameCount >= this.m_frameMax)
            {
                this.Finish();
            }
        }
    }
}
