/*
 * Exposes the level text, the animated exp counter, the gauge fill and the gauge tint as plain
 * properties, each forwarding to a serialized child widget.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components
{
	using Components.UI;

	public class UnitExpGauge : MonoBehaviour
	{
		[SerializeField]
		private JobRankStars		m_jobRankStars;

		public JobRankStars jobRankStars {
			get {
				return m_jobRankStars;
			}
		}

		//-----------------------------------
		// レベル
		//-----------------------------------
		[SerializeField]
		private Text		m_lvText;

		public int lv
		{
			set { m_lvText.text  = value.ToString(); }
		}

		//-----------------------------------
		// 経験値
		//-----------------------------------
		[SerializeField]
		private CountAnimator		m_expText;

		public int exp
		{
			set { m_expText.value = value; }
		}

		//-----------------------------------
		// ゲージ
		//-----------------------------------
		[SerializeField]
		private GaugeAnimator		m_expGauge;

		/// <summary>
		/// This is the only gauge value that can also be read back, and it comes from the
		/// GaugeAnimator.
		/// </summary>
		public float gaugeValue
		{
			get { return m_expGauge.value; }
			set { m_expGauge.value = value; }
		}

		[SerializeField]
		private ImageSelector		m_expGaugeImage;

		/// <summary>
		/// True selects the ImageSelector key "max" and false selects "normal". UnitBasicStatus
		/// feeds it card.tintExpGauge.
		/// </summary>
		public bool tint
		{
			set { m_expGaugeImage.selectedKey = value ? "max" : "normal"; }
		}
	}
}
