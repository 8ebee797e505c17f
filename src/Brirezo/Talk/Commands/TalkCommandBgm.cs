/*
 * On initialization, plays background music by name through the SoundService taken from the DI
 * container. It finishes in the same step without waiting for playback.
 */
using Brirezo.Services;
using Brirezo.Talk.Core;
using Or.DI;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandBgm : Command
    {
        readonly string m_bgmName;

        public TalkCommandBgm(JsonDictionary raw) : base(raw)
        {
            m_bgmName = (string)raw["bgm_name"];
        }

        protected override void OnInitialize()
        {
            var service = Container.Get<SoundService>(null);
            service.Bgm.Play(m_bgmName, false, 0f, 0f);

            Finish();
        }
    }
}
