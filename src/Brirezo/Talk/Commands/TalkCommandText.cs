/*
 * Plays the message from the text key in the chat. It finishes only when the chat's completion
 * callback runs.
 */
using Brirezo.Talk.Core;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandText : Command
    {
        readonly string m_message;

        public TalkCommandText(JsonDictionary raw) : base(raw)
        {
            m_message = (string)raw["text"];
        }

        protected override void OnInitialize()
        {
            Command.engine.chat.PlayText(m_message, () =>
            {
                Finish();
            });
        }
    }
}
