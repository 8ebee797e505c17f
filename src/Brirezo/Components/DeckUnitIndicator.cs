/*
 * Base slot for a deck unit. Initialize parses raw JSON as a card, shows the slot, loads the
 * result image, fills the basic status and shows the badge only for a transmigration count above
 * 0. Empty only hides the content, and subclasses override both methods.
 */
using Brirezo.Helpers;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Components
{
	public class DeckUnitIndicator : MonoBehaviour
	{
		[SerializeField]
		protected ImageLazyLoader m_image;
		[SerializeField]
		protected UnitBasicStatus m_unitBasicStatus;
		[SerializeField]
		protected GameObject m_content;
		[SerializeField]
		protected TransmigrateIcon m_badge;
		public virtual void Initialize(JsonObject raw)
		{
			Models.Card card = new Models.Card((JsonDictionary)raw);
			m_content.SetActive(true);
			m_image.Load(ImageHelper.GetCharaResultPath((int)card.cardId));
			m_unitBasicStatus.Initialize(card);
			if (card.transmigrationCount > 0)
			{
				this.m_badge.Visible(true);
				this.m_badge.setImage((int)card.transmigrationCount, true);
			}
			else
			{
				this.m_badge.Visible(false);
			}
		}

		public virtual void Empty()
		{
			m_content.SetActive(false);
		}
	}
}
