/*
 * Finishes on initialization and does nothing else, so it completes in its first step.
 */
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandEnter : Command
    {
        public TalkCommandEnter(JsonDictionary raw) : base(raw) { }

        protected override void OnInitialize()
        {
            Finish();
        }
    }
}
