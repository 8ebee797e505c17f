/*
 * Fills one battlefield unit slot from raw JSON. It parses the data into a unit model and shows
 * the unit's result image, leader mark, name, optional honor code, job icon, HP ratio, dead board
 * and transmigration badge. Empty hides the slot, the dead board and the badge.
 */
using Brirezo.Components;
using Brirezo.Helpers;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components
{
	public class BattlefieldDeckUnitIndicator : DeckUnitIndicator
	{
		[SerializeField]
		private Image m_leaderIcon;
		[SerializeField]
		private Text m_unitName;
		[SerializeField]
		private JobIcon m_jobIcon;
		[SerializeField]
		private Slider m_hpGauge;
		[SerializeField]
		private GameObject m_deadBoard;
		[SerializeField]
		private Text m_unitHonorCode;

		public override void Initialize(JsonObject raw)
		{
			Models.Unit unit = new Models.Unit((JsonDictionary)raw);
			m_content.SetActive(true);
			m_image.Load(ImageHelper.GetCharaResultPath((int)unit.cardId));
			m_leaderIcon.enabled = unit.leader;
			m_unitName.text = unit.cardName;
			// ホーナーコードが存在している
			if (!string.IsNullOrEmpty(unit.honorCode))
			{
				m_unitHonorCode.text = unit.honorCode;
				m_unitHonorCode.gameObject.SetActive(true);
			}
			else
			{
				m_unitHonorCode.gameObject.SetActive(false);
			}
			m_jobIcon.jobId = (int)unit.jobId;
			// Float division gives the fill ratio: for example, 30 of 120 life sets the slider to
			// 0.25.
			m_hpGauge.value = (float)unit.nowLife / unit.maxLife;
			// The dead board is only switched on here and Empty switches it off, so a reused slot
			// must be emptied first, as DeckSelector.Select does.
			if (unit.isDeath)
			{
				m_deadBoard.SetActive(true);
			}
			if (unit.transmigrationCount > 0)
			{
				this.m_badge.Visible(true);
				this.m_badge.setImage((int)unit.transmigrationCount, true);
			}
			else
			{
				this.m_badge.Visible(false);
			}
		}

		public override void Empty()
		{
			m_content.SetActive(false);
			m_deadBoard.SetActive(false);
			this.m_badge.Visible(false);
		}
	}
}
