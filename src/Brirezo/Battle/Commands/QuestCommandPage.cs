/*
 * Shows one speaker's line header in the chat. The constructor works out the names, the character
 * id and whether a full illustration or a face icon is used, and queues that image for loading.
 * OnInitialize opens the chat if it is not already open and then shows the speaker.
 */
using Brirezo;
using Brirezo.Helpers;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Or.Serialization;

namespace Brirezo.Battle.Commands
{
	public class QuestCommandPage : Command
	{
		private readonly string m_chara;

		private readonly string m_faceName;

		private readonly string m_cardName;

		private readonly string m_honorName;

		private readonly int m_charaId;

		private readonly bool m_hasIllust;

		private readonly bool m_thumbnail;

		public QuestCommandPage(JsonDictionary raw)
			: base(raw)
		{
			m_chara = (string)raw["chara"];
			m_faceName = (string)raw["face_name"];
			// A blank face or character gives an anonymous speaker. The id stays 0 because this
			// path returns before the parse, so OnShowed falls through to ChatBlank with only the
			// optional card name.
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
				m_chara = "0";
				m_hasIllust = false;
				m_thumbnail = false;
				Command.engine.resources.AddLoadUri(ImageHelper.GetCharaChatIconPath(21000100, m_faceName), true);
				return;
			}
			// The two special keys get fixed ids and names. Any other value must be a numeric
			// character id, because int.Parse below throws on anything else.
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
				m_thumbnail = (bool)raw["thumbnail"];
				m_hasIllust = !m_thumbnail;
				break;
			default:
				m_cardName = (string)raw["card_name"];
				if (raw.ContainsKey("honor_name") && !string.IsNullOrEmpty((string)raw["honor_name"]))
				{
					m_honorName = (string)raw["honor_name"];
				}
				m_hasIllust = raw.ContainsKey("has_illust") && (bool)raw["has_illust"];
				m_thumbnail = (bool)raw["thumbnail"];
				break;
			}
			m_charaId = int.Parse(m_chara);
			// The image queued here matches what OnShowed displays: a fairy with thumbnail false
			// has an illustration and loads the full image, while thumbnail true loads the icon.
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
			Command.engine.giveupButton.Reset();
			if (Command.engine.chat.isShowChat)
			{
				OnShowed();
			}
			else
			{
				Command.engine.chat.Show(OnShowed);
			}
		}

		private void OnShowed()
		{
			Trigger();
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
				Command.engine.chat.ChatBlank(m_cardName, string.Empty);
			}
			Finish();
		}
	}
}
