/*
 * Changes the talk background: the constructor queues the image for loading, and initialization
 * switches the engine's background and finishes at once.
 */
using Brirezo.Talk.Core;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandBackground : Command
    {
        readonly string m_imageName;

        public TalkCommandBackground(JsonDictionary raw) : base(raw)
        {
            m_imageName = (string)raw["image_name"];
            // The image name fills both placeholders, so a name X yields BattleBg/X/X.png.
            Command.engine.resources.AddLoadUri(string.Format("BattleBg/{0}/{0}.png", m_imageName), true);
        }

        protected override void OnInitialize()
        {
            Command.engine.ChangeBackground(m_imageName);
            Finish();
        }
    }
}
