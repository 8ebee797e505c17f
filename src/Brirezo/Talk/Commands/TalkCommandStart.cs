/*
 * Calls the engine's CommandStart on initialization, then finishes immediately.
 */
using Brirezo.Talk.Core;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandStart : Command
    {
        public TalkCommandStart(JsonDictionary raw) : base(raw) { }

        protected override void OnInitialize()
        {
            Command.engine.CommandStart();
            Finish();
        }
    }
}
