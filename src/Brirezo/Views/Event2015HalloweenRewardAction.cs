/*
 * Fills a reward popup with one item's icon, name, category, quantity and description after
 * loading its open sound. The header and confirm buttons both raise ClickCloseButtonEvent.
 */
using System;
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;
using Or.Serialization;
using UniRx;
using UnityEngine;

namespace Brirezo.Views
{
	public class Event2015HalloweenRewardAction : Brirezo.Core.Action<Event2015HalloweenRewardView>
	{
		const string SE_ID_OPEN = "_30990100";

		public class Args : ActionArgs
		{
			public readonly JsonDictionary raw;

			public Args(JsonDictionary raw)
			{
				this.raw = raw;
			}
		}

		public event System.Action ClickCloseButtonEvent;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			yield return engine.sound.Se.LoadWait(SE_ID_OPEN);

			var args = (Args)eventData.args;
			// The payload here is the item object itself, whereas the result action reads the item
			// from raw["item"].
			var item = args.raw;
			view.itemIcon.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetItemIconPath((int)item["image_id"]));
			view.itemNameIndicator.itemName = (string)item["item_name"];
			view.itemNameIndicator.category = GetUsableTypeKey((int)item["usable_type"]);
			view.itemQuantityText.number = (int)item["quantity"];
			view.descriptionText.text = (string)item["item_text"];
			view.header.rightButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
			view.confirmButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
		}

		void OnViewAdd()
		{
			engine.sound.Se.Play(SE_ID_OPEN, true);
		}

		void OnClickCloseButton()
		{
			ClickCloseButtonEvent();
		}

		/// <summary>
		/// Other usable types return an empty string, hiding the category icon.
		/// </summary>
		static string GetUsableTypeKey(int usableType)
		{
			var key = string.Empty;
			switch ((ItemUsableType)usableType)
			{
				case ItemUsableType.CONSUMABLE:
					key = "consumable";
					break;
				case ItemUsableType.UNCONSUMABLE:
					key = "unconsumable";
					break;
			}
			return key;
		}
	}
}
