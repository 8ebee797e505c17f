/*
 * On initialization, passes the number read from the next key to the engine's Next call, then
 * finishes at once.
 */
using Brirezo.Talk.Core;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandNext : Command
    {
        readonly int m_next;

        public TalkCommandNext(JsonDictionary raw) : base(raw)
        {
            m_next = (int)raw["next"];
        }

        protected override void OnInitialize()
        {
            Command.engine.Next( m_next );
            Finish();
        }
    }
}
