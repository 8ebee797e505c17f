/*
 * Shows the purchase result popup: it reads the item from Args, displays its name, makes both the
 * confirm and close buttons remove the popup, and broadcasts OnMagicShopResultView.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Types;
using Brirezo.Commands;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Views;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    public class MagicShopResultAction : Brirezo.Core.Action<MagicShopResultView>
	{
		public class Args : ActionArgs
		{
			public JsonDictionary item;

			public Args(JsonDictionary item)
			{
				this.item = item;
			}
		}

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// The as-cast gives null for any other args type. The name line below then needs a
			// non-null item whose name is a string.
			Args args = eventData.args as Args;

			view.itemName.text = (string)args.item["name"];

			view.confirmButton.OnClickAsObservable().Subscribe(
				_ => OnClose()
			);

			view.closeButton.OnClickAsObservable().Subscribe(
				_ => OnClose()
			);

			dispatcher.BroadcastEvent("OnMagicShopResultView");
			yield break;
		}

		private void OnClose()
		{
			RemoveSelf();
		}

	}
}
