/*
 * Does nothing but finish on initialization, so it completes in its first step.
 */
using Brirezo.Talk.Core;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandEndpage : Command
    {
        public TalkCommandEndpage(JsonDictionary raw) : base(raw) { }

        protected override void OnInitialize()
        {
            Finish();
        }
    }
}
