/*
 * Shows a speaker panel in the chat for one page of dialogue. The constructor resolves chara and
 * face_name into a numeric id, display names and a choice between full illustration and icon, then
 * queues the matching image for loading. Initialization opens the chat if needed. OnShowed then
 * triggers, shows an illustration, a face icon or a blank speaker, and finishes.
 */
using Brirezo.Helpers;
using Brirezo.Talk.Commands;
using Brirezo.Talk.Core;
using Or.Serialization;

namespace Brirezo.Talk.Commands
{
    public class TalkCommandPage : Command
    {
        readonly string m_chara;
        readonly string m_faceName;
        readonly string m_cardName;
        readonly string m_honorName;

        readonly int m_charaId;

        readonly bool m_hasIllust = false;
        readonly bool m_thumbnail = false;

        public TalkCommandPage(JsonDictionary raw) : base(raw)
        {
            m_chara = (string)raw["chara"];
            m_faceName = (string)raw["face_name"];

            // A blank face or chara means no named speaker. Only names given in the data are kept,
            // and missing ones become empty strings.
            if (m_faceName == "blank" || m_chara == "blank")
            {
                m_cardName = string.Empty;
                if (raw.ContainsKey("card_name") && !string.IsNullOrEmpty((string)raw["card_name"]))
                {
                    m_cardName = (string)raw["card_name"];
                }

                m_honorName = string.Empty;
                if (raw.ContainsKey("honor_name") && !string.IsNullOrEmpty((string)raw["honor_name"]))
                {
                    m_honorName = (string)raw["honor_name"];
                }

                // "0" is stored but never parsed, because the method returns below, so m_charaId
                // keeps its default of 0.
                m_chara = "0";
                m_hasIllust = false;
                m_thumbnail = false;

                // Even the blank case queues an icon, using the fixed id 21000100 with the given
                // face name.
                Command.engine.resources.AddLoadUri(ImageHelper.GetCharaChatIconPath(21000100, m_faceName), true);
                return;
            }

            // Two special speakers get fixed ids and fixed card names. Every other speaker reads
            // card_name and takes its numeric id from the chara string itself.
            switch (m_chara)
            {
                case "ceo":
                    m_cardName = "社長";
                    m_honorName = string.Empty;
                    m_chara = "21000100";
                    m_hasIllust = false;
                    break;
                case "fairy":
                    m_cardName = "ルカ";
                    m_honorName = string.Empty;
                    m_chara = "21001100";
                    // For this speaker, thumbnail true gives the icon and false gives the full
                    // illustration.
                    m_thumbnail = (bool)raw["thumbnail"];
                    m_hasIllust = !m_thumbnail;
                    break;
                default:
                    m_cardName = (string)raw["card_name"];
                    // In this branch, without honor_name, m_honorName stays null rather than
                    // empty.
                    if (raw.ContainsKey("honor_name") && !string.IsNullOrEmpty((string)raw["honor_name"]))
                    {
                        m_honorName = (string)raw["honor_name"];
                    }
                    // has_illust is optional and defaults to false, while thumbnail is read
                    // unconditionally.
                    m_hasIllust = raw.ContainsKey("has_illust") && (bool)raw["has_illust"];
                    m_thumbnail = (bool)raw["thumbnail"];
                    break;
            }

            // chara must be numeric here; for example, "21001100" parses to 21001100.
            m_charaId = int.Parse(m_chara);

            // This is the same test OnShowed uses to choose ShowChatCharacter, so the full image
            // is queued exactly when it will be displayed.
            if (m_hasIllust && !m_thumbnail)
            {
                Command.engine.resources.AddLoadUri(ImageHelper.GetCharaChatFullPath(m_charaId, m_faceName), true);
            }
            else
            {
                Command.engine.resources.AddLoadUri(ImageHelper.GetCharaChatIconPath(m_charaId, m_faceName), true);
            }
        }

        protected override void OnInitialize()
        {
            // If the chat is already visible, OnShowed runs at once. Otherwise it is passed to
            // Show as the callback.
            if (Command.engine.chat.isShowChat)
            {
                this.OnShowed();
            }
            else
            {
                Command.engine.chat.Show(this.OnShowed);
            }
        }

        void OnShowed()
        {
            this.Trigger();

            if (m_hasIllust && !m_thumbnail)
            {
                Command.engine.chat.ShowChatCharacter(m_charaId, m_cardName, m_faceName, m_honorName);
            }
            else if (m_charaId != 0)
            {
                Command.engine.chat.ShowChatFaceIcon(m_charaId, m_cardName, m_faceName, m_honorName);
            }
            else
            {
                Command.engine.chat.ChatBlank(m_cardName, m_honorName);
            }

            Finish();
        }
    }
}
