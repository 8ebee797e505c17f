/*
 * Confirmation popup for one card: it shows the icon, basic status, parameters, the first required
 * item and the cost from the card JSON. It exposes cancel and decide events, which its opener
 * subscribes to in order to close the popup or run the transmigration.
 */
using UnityEngine;
using System.Collections;
using Brirezo.Core;
using System;
using Or.Serialization;
using Brirezo.Models;
using Brirezo.Helpers;
using UniRx;
namespace Brirezo.Views
{
	public class TransmigrationConfirmAction : Brirezo.Core.Action<TransmigrationConfirmView>
	{
		public class Args : ActionArgs
		{
			public readonly JsonDictionary cardJson;

			public Args(JsonDictionary cardJson)
			{
				this.cardJson = cardJson;
			}
		}

		/// <summary>
		/// Raised without a null check, so the opener must subscribe before either button can be
		/// clicked.
		/// </summary>
		public event System.Action ClickCancelButtonEvent;
		public event System.Action ClickDecideButtonEvent;
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// json
			var args = (eventData.args as Args);
			var raw = args.cardJson;

			// アイコン
			view.cardIcon.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaIconPath((int)raw["card_id"]));

			// キャラレベルや兵種レベル
			view.unitBasicStatus.Initialize(new Card(raw));

			// キャラステータス
			view.unitParams.Initialize(raw);

			// 必要異動アイテム
			var transmigrationNeedItems = (JsonCollection)raw["transmigration_need_items"];
			// Only the first entry of transmigration_need_items is shown.
			var item = (JsonDictionary)transmigrationNeedItems[0];
			// Rendered as the item name, "×" and the quantity, such as "name×3".
			view.needItemNameText.text = string.Format("{0}×{1}", item["item_name"], item["quantity"]);

			// 必要異動費
			view.needMoneyValueText.number = (int)raw["transmigration_cost"];

			view.header.rightButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
			view.decideButton.OnClickAsObservable().Subscribe(_ => OnClickDecideButton());

			yield break;
		}

		private void OnClickCancelButton () {
			ClickCancelButtonEvent ();
		}

		private void OnClickDecideButton () {
			ClickDecideButtonEvent ();
		}
	}
}
