/*
 * Tells the engine to finish the talk, then finishes itself immediately.
 */
using Brirezo.Talk.Core;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandFinish : Command
    {
        public TalkCommandFinish(JsonDictionary raw) : base(raw) { }

        protected override void OnInitialize()
        {
            Command.engine.Finish();
            Finish();
        }
    }
}
