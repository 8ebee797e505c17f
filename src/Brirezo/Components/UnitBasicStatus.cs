/*
 * Copies one Card's job, leader flag, names, rank, level and experience into the unit status
 * widgets in a single Initialize call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components
{
	using Components.UI;
	using Models;

	/**
	 * ユニットのレベルなどの情報を表示するコンポーネントです
	 */
	public class UnitBasicStatus : MonoBehaviour
	{
		
		/**
		 * ユニット画面にこちらのユニットのリーダー表示があるGameObject
		 */
		public Image leaderIconUI;
		/**
		 * 職業アイコン
		 */
		public JobIcon jobIconUI;
		/**
		 * 成長
		 */
		public UnitExpGauge gaugeUI;

		public Text unitHonorCodeNameUI;
		public Text unitHonorNameUI;
		
		public Text unitNameUI;



		/// <summary>
		/// UIを初期化
		/// </summary>
		public void Initialize( Card card )
		{
			// jobIconUI, unitNameUI and gaugeUI have no null check and must be assigned. The
			// leader icon and both honor texts are optional.
			jobIconUI.Initialize( (double)card.jobId );
			if( leaderIconUI != null ){
				leaderIconUI.enabled = card.leader;
			}
			unitNameUI.text = card.cardName;
			// A null or empty honor name hides its text object instead of leaving an old value
			// visible. The honor code below follows the same rule.
			if( !string.IsNullOrEmpty(card.honorName) && unitHonorNameUI != null ){
				unitHonorNameUI.text = card.honorName;
				unitHonorNameUI.gameObject.SetActive(true);
			}else if( unitHonorNameUI != null ){
				unitHonorNameUI.gameObject.SetActive(false);
			}

			if( !string.IsNullOrEmpty(card.honorCode) && unitHonorCodeNameUI != null ){
				unitHonorCodeNameUI.text = card.honorCode;
				unitHonorCodeNameUI.gameObject.SetActive(true);
			}else if( unitHonorCodeNameUI != null ){
				unitHonorCodeNameUI.gameObject.SetActive(false);
			}

			gaugeUI.jobRankStars.Refresh(card.jobRank, card.maxJobRank);
			gaugeUI.lv = (int)card.level;
			gaugeUI.exp = (int)card.exp;
			gaugeUI.gaugeValue = card.expRatio;
			gaugeUI.tint = card.tintExpGauge;
		}

	}
}
