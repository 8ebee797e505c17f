/*
 * Shows one speaker in the chat window as a full illustration, a face icon or a nameless blank
 * line. The image it needs is preloaded while the scenario is parsed. "blank" as chara or face,
 * and the "ceo" and "fairy" charas, use fixed names and ids. Any other chara must be a numeric id,
 * with name and image flags read from the data. On initialize it opens the chat if needed, then
 * shows the speaker and finishes.
 */
namespace Brirezo.Scenario.Commands {
	using Brirezo.Helpers;
	using Brirezo.Scenario.Core;
	using Or.Serialization;

	//PAGE
	public class ScenarioCommandPage : Command {
		private readonly string m_chara;
		private readonly string m_faceName;
		private readonly string m_cardName;
		private readonly string m_honorName;
		private readonly int m_charaId;
		private readonly bool m_hasIllust;
		private readonly bool m_thumbnail;

		public ScenarioCommandPage(JsonDictionary raw) : base(raw) {
			m_chara = (string)raw["chara"];
			m_faceName = (string)raw["face_name"];
			// The blank case leaves m_charaId at 0, which makes OnShowed use ChatBlank. Its icon
			// preload uses a fixed id with the given face name.
			if (m_faceName == "blank" || m_chara == "blank") {
				if (raw.ContainsKey("card_name") && !string.IsNullOrEmpty((string)raw["card_name"])) {
					m_cardName = (string)raw["card_name"];
				}
				else {
					m_cardName = string.Empty;
				}
				if (raw.ContainsKey("honor_name") && !string.IsNullOrEmpty((string)raw["honor_name"])) {
					m_honorName = (string)raw["honor_name"];
				}
				else {
					m_honorName = string.Empty;
				}
				m_chara = "0";
				m_hasIllust = false;
				m_thumbnail = false;
				engine.resources.AddLoadUri(ImageHelper.GetCharaChatIconPath(21000100, m_faceName), true);
				return;
			}

			switch (m_chara) {
				// No thumbnail flag is read here, so m_hasIllust being false makes this speaker an
				// icon.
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
					// The fairy needs "thumbnail" and shows a full illustration only when that
					// flag is false.
					m_thumbnail = (bool)raw["thumbnail"];
					m_hasIllust = !m_thumbnail;
					break;
				default:
					// "card_name" and "thumbnail" are required here. A missing honor_name leaves
					// m_honorName null, not empty as in the blank case.
					m_cardName = (string)raw["card_name"];
					if (raw.ContainsKey("honor_name") && !string.IsNullOrEmpty((string)raw["honor_name"])) {
						m_honorName = (string)raw["honor_name"];
					}
					m_hasIllust = raw.ContainsKey("has_illust") && (bool)raw["has_illust"];
					m_thumbnail = (bool)raw["thumbnail"];
					break;
			}

			// Any chara outside the named cases must be an integer string, or int.Parse throws.
			m_charaId = int.Parse(m_chara);
			// The preload follows the same test as OnShowed, so the image that is shown is the one
			// loaded.
			if (m_hasIllust && !m_thumbnail) {
				engine.resources.AddLoadUri(ImageHelper.GetCharaChatFullPath(m_charaId, m_faceName), true);
			}
			else {
				engine.resources.AddLoadUri(ImageHelper.GetCharaChatIconPath(m_charaId, m_faceName), true);
			}
		}

		protected override void OnInitialize() {
			if (engine.chat.isShowChat) {
				OnShowed();
			}
			else {
				engine.chat.Show(OnShowed);
			}
		}

		private void OnShowed() {
			// Trigger comes before the speaker is drawn, and Finish comes after it.
			Trigger();

			if (m_hasIllust && !m_thumbnail) {
				engine.chat.ShowChatCharacter(m_charaId, m_cardName, m_faceName, m_honorName);
			}
			else {
				if (m_charaId != 0) {
					engine.chat.ShowChatFaceIcon(m_charaId, m_cardName, m_faceName, m_honorName);
				}
				else {
					engine.chat.ChatBlank(m_cardName, string.Empty);
				}
			}

			Finish();
		}
	}
}
