/*
 * Fills the give-up confirmation popup when its view loads. The quest type in Args picks which
 * prize-box group and text object to show, and the prize counts are written as "×n" labels. When
 * both win and lose conditions exist, a taller rule layout is used and the buttons are moved down.
 * Header back, header close and the cancel button all raise CancelEvent, while the give-up button
 * raises GiveUpEvent.
 */
using System.Collections;
using UniRx;
using UnityEngine;

namespace Brirezo.Views
{
	public class BattleGiveupPopupAction : Brirezo.Core.Action<BattleGiveupPopupView>
	{
		public event System.Action GiveUpEvent;
		public event System.Action CancelEvent;


		protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
		{
            var quest = engine.rpc.ObtainResponse();

            // eventData.args has to be an Args. Any other value makes args null, and the reads
            // below would then fail.
            var args = eventData.args as Args;
			view.header.backButton.interactable = true;
			view.header.closeButton.interactable = true;
			
			view.header.backButton.OnClickAsObservable().Subscribe(_ => OnClickBackButton());
			view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
			// The enum value is used as an array index, so PrizeBoxes needs one entry per
			// QuestType in declaration order: QUEST 0, CHALLENGER 1, LARGEBOSS 2, DUNGEON 3.
			view.PrizeBoxes[(int)args.questType].SetActive(true);

			view.cancelButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
			view.giveupButton.OnClickAsObservable().Subscribe(_ => OnClickGiveupButton());


			// Only dungeons show a platinum count, and they use their own set of labels. Every
			// other quest type writes bronze, silver and gold into the shared labels. For example,
			// a gold count of 3 displays as ×3.
			if (args.questType == QuestType.DUNGEON)
			{
				view.DungeonPrizePlatinumNumUI.text = string.Format("×{0}", args.prizeBoxes.platinum);
				view.DungeonPrizeBronzeNumUI.text = string.Format("×{0}", args.prizeBoxes.bronze);
				view.DungeonPrizeSilverNumUI.text = string.Format("×{0}", args.prizeBoxes.silver);
				view.DungeonPrizeGoldNumUI.text = string.Format("×{0}", args.prizeBoxes.gold);
			}
			else
			{
				view.prizeBronzeNumUI.text = string.Format("×{0}", args.prizeBoxes.bronze);
				view.prizeSilverNumUI.text = string.Format("×{0}", args.prizeBoxes.silver);
				view.prizeGoldNumUI.text = string.Format("×{0}", args.prizeBoxes.gold);
			}


			// Texts is indexed by quest type in the same way as PrizeBoxes.
			view.Texts[(int)args.questType].SetActive(true);

            // Both conditions must be non-null. If only one is set, the plain layout is shown and
            // neither condition text appears.
            if(args.winCondition != null && args.loseCondition != null)
            {
                view.PopupRuleBaseMiddle.SetActive(true);

                view.WinCondition.text = args.winCondition;
                view.LoseCondition.text = args.loseCondition;

                // Reads and writes localPosition, lowering the buttons by 120
                // to clear the rule text.
                var pos = view.Buttons.transform.localPosition;
                view.Buttons.transform.localPosition = new Vector3(pos.x, pos.y - 120, pos.z);
            }
            else
            {
                view.PopupBaseMiddle.SetActive(true);
            }
            
			yield break;
		}
		
		void OnClickBackButton(){CancelEvent();}
		void OnClickCloseButton(){CancelEvent();}
		void OnClickCancelButton() {CancelEvent();}
		void OnClickGiveupButton() {GiveUpEvent();}

		public class Args : Brirezo.Core.ActionArgs
		{
			public readonly Brirezo.Models.PrizeBoxes prizeBoxes;
			public readonly QuestType questType;
            public readonly string winCondition;
            public readonly string loseCondition;

			/// <summary>
			/// With the defaults, a caller can pass only the prize boxes. The quest type is then
			/// QUEST and both conditions stay null, which gives the plain layout.
			/// </summary>
			public Args(Brirezo.Models.PrizeBoxes prizeBoxes, QuestType questType = QuestType.QUEST, Brirezo.Models.QuestInfo questInfo = null)
			{
					this.prizeBoxes = prizeBoxes;
					this.questType = questType;

					if (questInfo != null)
					{
						// Each condition is kept as the ToString of its raw value. A null stays
						// null, so the popup can fall back to the plain layout.
						this.winCondition = questInfo.win_condition != null ? questInfo.win_condition.ToString() : null;
						this.loseCondition = questInfo.lose_condition != null ? questInfo.lose_condition.ToString() : null;
					}
			}
		}
		public enum QuestType
		{
			QUEST,
			CHALLENGER,
			LARGEBOSS,
			DUNGEON,
		} 
	}
}
