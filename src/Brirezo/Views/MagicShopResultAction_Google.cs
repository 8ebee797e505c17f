/*
 * Google Play result popup: it shows the name, wires the two closing buttons and sends the
 * broadcast as the generic result popup does. It then makes a ListGooglePlay call and waits for it
 * without keeping the reply.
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
    public class MagicShopResultAction_Google : Brirezo.Core.Action<MagicShopResultView_Google>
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
			Args args = eventData.args as Args;

			view.itemName.text = (string)args.item["name"];

			view.confirmButton.OnClickAsObservable().Subscribe(
				_ => OnClose()
			);

			view.closeButton.OnClickAsObservable().Subscribe(
				_ => OnClose()
			);

			// The broadcast goes out before the refresh call below, so listeners run without
			// waiting for it. The buttons are already wired, so the popup can be closed while the
			// refresh is still pending.
			dispatcher.BroadcastEvent("OnMagicShopResultView");

			//最新化しよう。
			yield return engine.rpc.CallWait(MagicShop.ListGooglePlay());


			yield break;
		}

		private void OnClose()
		{
			RemoveSelf();
		}

	}
}
