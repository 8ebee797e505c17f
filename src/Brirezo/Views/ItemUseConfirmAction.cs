/*
 * Shows a confirmation popup for using one item. The popup takes its icon, name and use text from
 * the record passed in Args. A warning is shown for usable_type 1. The close button dismisses the
 * popup. The use button dismisses it and then raises ConfirmedEvent, so the listener carries out
 * the use.
 */
using System;
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class ItemUseConfirmAction : Brirezo.Core.Action<ItemUseConfirmView>
	{
		public class Args : ActionArgs
		{
			public JsonDictionary item;
			public Args(JsonDictionary item)
			{
				this.item = item;
			}
		}

		public event System.Action ConfirmedEvent;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// The record must have image_id, item_name, use_text and usable_type, since each one
			// is cast without a key check.
			var args = eventData.args as Args;
			view.icon.Load(ImageHelper.GetItemIconPath((int)args.item["image_id"]), -1f, false);
			view.itemName.text = (string)args.item["item_name"];
			view.description.text = (string)args.item["use_text"];
			view.warning.SetActive (1 == (int)args.item ["usable_type"]);

			view.closeButton.onClick.AddListener(RemoveSelf);
			view.useButton.onClick.AddListener(OnClickUse);

			yield break;
		}

		private void OnClickUse()
		{
			// The popup is removed first, so ConfirmedEvent handlers run after it has been closed.
			RemoveSelf(null);
			if (null != ConfirmedEvent) { ConfirmedEvent(); }
		}

		private void OnViewAdd()
		{
		}

		private void OnViewRemove()
		{
		}
	}
}
