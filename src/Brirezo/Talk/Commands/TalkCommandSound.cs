/*
 * On initialization, loads and plays a sound by name through the engine's resource loader, then
 * finishes in the same step without waiting for playback.
 */
using Brirezo.Talk.Core;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandSound : Command
    {
        readonly string m_soundName;

        public TalkCommandSound(JsonDictionary raw) : base(raw)
        {
            m_soundName = (string)raw["sound_name"];
        }

        protected override void OnInitialize()
        {
            Command.engine.resources.LoadAndPlaySound(m_soundName);
            Finish();
        }
    }
}
