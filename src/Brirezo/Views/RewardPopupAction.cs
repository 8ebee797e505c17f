/*
 * Shows the reward for a confirmed mission. On load it wires the header and confirm buttons to
 * close, zeroes the four resource counters, and fills the popup from the resource, card and items
 * sections when present. Closing does not remove the popup; it raises CloseEvent so the subscriber
 * removes it.
 */
using UnityEngine;
using System;
using System.Collections;
using Or.Serialization;
using UniRx;
using Brirezo.Core;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class RewardPopupAction : Brirezo.Core.Action<RewardPopupView>
	{
		/// <summary>
		/// Backing delegate for CloseEvent. OnClickCloseButton calls it directly, so a subscriber
		/// must be attached before any close click.
		/// </summary>
		private System.Action OnClose;

		public class Args : ActionArgs
		{
			public readonly String missionName;
			public readonly JsonDictionary rewardJson;

			public Args(String missionName, JsonDictionary rewardJson) 
			{
				this.missionName = missionName;
				this.rewardJson = rewardJson;
			}
		}

		public event System.Action CloseEvent
		{
			add
			{
				OnClose += value;
			}
			remove
			{
				OnClose -= value;
			}
		}

		protected override IEnumerator OnViewLoad (Brirezo.Core.ViewLoadEvent eventData)
		{
			var args = (Args)eventData.args;

			view.header.backButton.OnClickAsObservable ().Subscribe (_ => OnClickCloseButton ());
			view.header.closeButton.OnClickAsObservable ().Subscribe (_ => OnClickCloseButton ());
			view.header.backButton.interactable = true;
			view.header.closeButton.interactable = true;

			// Counters start at zero so a reward without a resource section shows zeros.
			view.rewardFood.number = 0;
			view.rewardWood.number = 0;
			view.rewardStone.number = 0;
			view.rewardIron.number = 0;

			Initialize (args.missionName, args.rewardJson);

			view.confirmButton.OnClickAsObservable ().Subscribe (_ => OnClickCloseButton ());
			yield break;
		}

		/// <summary>
		/// Resource, card and items all write rewardItemName in that order, so when several are
		/// present the items name wins.
		/// </summary>
		public void Initialize(String missionName, JsonDictionary raw)
		{
			view.missionName.text = missionName;
			if (raw.ContainsKey("resource")) {
				InitializeResources ((JsonDictionary)raw ["resource"]);
			}
			if (raw.ContainsKey("card")) {
				InitializeCard((JsonDictionary)raw["card"]);
			}
			if (raw.ContainsKey("items")) {
				InitializeItem((JsonCollection)raw["items"]);
			}
		}

		private void InitializeCard(JsonDictionary raw)
		{
			view.rewardItemName.text = (String)raw["card_name"];
		}
			
		private void InitializeResources(JsonDictionary raw)
		{
			view.rewardFood.number = (Int32)raw ["food"];
			view.rewardWood.number = (Int32)raw ["wood"];
			view.rewardStone.number = (Int32)raw ["stone"];
			view.rewardIron.number = (Int32)raw ["iron"];

			var shine = (Int32)raw ["magic"];

			// The count suffix appears only above one: 3 shows the name with " 3個", and 1 shows
			// the name alone.
			if (shine > 0) {
				view.rewardItemName.text = "シャインストーン" + (shine <= 1 ? String.Empty : String.Format (" {0}個", shine));
				view.rewardItemIcon.sprite = view.shinestoneIcon;
			}
		}

		private void InitializeItem(JsonCollection raw)
		{
			// Only the first entry of the items collection is displayed.
			view.rewardItemName.text = (String)raw [0] ["item_name"];
			view.rewardItemIcon.GetComponent<Brirezo.Helpers.ImageLazyLoader> ().Load (Brirezo.Helpers.ImageHelper.GetItemIconPath ((Int32)raw [0] ["image_id"]));
		}

		private void OnClickCloseButton ()
		{
			OnClose();
		}
	}
}
