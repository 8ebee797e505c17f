/*
 * Appends a line break by replaying the chat's whole current text immediately with "\n" added,
 * then finishes.
 */
using Brirezo.Talk.Core;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandNewLine : Command
    {
        public TalkCommandNewLine(JsonDictionary raw) : base(raw) { }

        protected override void OnInitialize()
        {
            Command.engine.chat.PlayTextImmediate(Command.engine.chat.text + "\n");
            Finish();
        }
    }
}
