/*
 * Main compose screen. ChangeMode switches between the fairy layout and the 2D character layout
 * with its menus. ValidateCardBox redraws the card list for a job filter and sort order, using
 * OnResetIcon to clear each icon. It then marks the icons whose card is already among the
 * materials.
 */
using UnityEngine;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Views.Compose;
using Brirezo.Types;
using Brirezo.Models;
using System.Linq;
using System.Collections.Generic;
using Or.UI;
using UnityEngine.UI;

namespace Brirezo.Views {
	public class ComposeView : Brirezo.Core.View {
		public LWFPlayer player;
		public Image charaImg;
		public CardBoxListSimple cardBoxList;
		public GameObject speech;
		public RightMenu rightMenu;
		public FooterMenu fotterMenu;
		public PopupHeader header;

		public void ChangeMode(string type) {
			// Only the exact string "fairy" selects this layout; any other value gives the 2D one.
			// The card list is shown in both.
			if (type == "fairy") {
				this.player.gameObject.SetActive(true);
				this.charaImg.gameObject.SetActive(false);
				this.cardBoxList.gameObject.SetActive(true);
				this.speech.SetActive(true);
				this.rightMenu.gameObject.SetActive(false);
				this.fotterMenu.gameObject.SetActive(false);
			}
			else {
				//2DCGキャラ表示
				this.player.gameObject.SetActive(false);
				this.charaImg.gameObject.SetActive(true);
				this.cardBoxList.gameObject.SetActive(true);
				this.speech.SetActive(false);
				this.rightMenu.gameObject.SetActive(true);
				this.fotterMenu.gameObject.SetActive(true);
			}
		}

		public void ValidateCardBox(int jobId, int sortType, Card[] list, Card[] sackList) {
			var sackCardSeqIds = new List<long>(); 
			// Null material slots are skipped, and cards are later matched by cardSeqId.
			System.Array.ForEach(sackList, i => {
				if (i != null) {
					sackCardSeqIds.Add(i.cardSeqId);
				}
			});

			// The cast throws if the list's filter button is not a JobFilterButton.
			var jobFilterButton = (JobFilterButton)cardBoxList.filterButtonUI;
			jobFilterButton.Layout((JobId)jobId, (SortType)sortType);

			this.cardBoxList.Refresh(list, OnResetIcon);
			// Must run after Refresh, which clears the ListSelected panel through OnResetIcon.
			System.Array.ForEach(this.cardBoxList.icons, i => {
				if (sackCardSeqIds.Contains(i.card.cardSeqId)) {
					var iconOption = i.GetComponent<CardBoxIconOption>();
					iconOption.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.ListSelected, true);
				}
			});
		}

		public void OnResetIcon(CardBoxIcon icon, Card card) {
			icon.Initialize(card, false);
			var iconOption = icon.GetComponent<CardBoxIconOption>();
			iconOption.OptionPanelEnable(CardBoxIconOption.PanelOptionsParams.ListSelected, false);
		}
	}
}
