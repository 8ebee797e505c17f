/*
 * Finishes during construction when m_frameMax is zero, and adds no update logic of its own.
 */
using Brirezo.Talk.Core;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class CommandWait : Command
    {
        public CommandWait(JsonDictionary raw) : base(raw)
        {
            if (m_frameMax == 0)
            {
                this.Finish();
            }
        }
    }
}
