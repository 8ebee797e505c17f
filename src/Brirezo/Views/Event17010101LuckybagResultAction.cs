/*
 * Shows the outcome of a lucky-bag purchase from the buy response. ErrorCheck runs first: a
 * missing or false "result" gives a generic alert. Otherwise an "error_code" gives a message
 * picked by CheckErrorCode. Either alert closes the popup through its callback. With no error,
 * every item and equipment gets one line, and the confirm button is subscribed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Commands;
using UniRx;
using Brirezo.Services;
using Brirezo.Types;
using DI = Or.DI;

namespace Brirezo.Views
{
	public class Event17010101LuckybagResultAction : Action<Event17010101LuckybagResultView>
	{
		public class Args : ActionArgs
		{
			public readonly JsonDictionary item;
			public readonly JsonDictionary buyItem;

			public Args(
					JsonDictionary item,
					JsonDictionary buyItem
					)
			{
				this.item = item;
				this.buyItem = buyItem;
			}
		}

		private Args m_args;

		private JsonCollection m_items;
		private JsonCollection m_equipments;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args   = eventData.args as Args;

			view.itemIcon.selectedKey = m_args.item["item_shop_id"].ToString();
			view.itemName.text = (string)m_args.item["name"];
			view.arrow.SetActive(false);

			// Both keys are optional; a missing one stays null and adds no lines.
			if(m_args.buyItem.ContainsKey("items"))
			{
				m_items = m_args.buyItem["items"].collection;
			}
			if(m_args.buyItem.ContainsKey("equipments"))
			{
				m_equipments = m_args.buyItem["equipments"].collection;
			}

			// Because ErrorCheck runs first, error_code is looked at only when "result" is true.
			if(ErrorCheck(m_args.buyItem))
			{
				DI.Container.Get<ModalService>().OpenAlert("購入エラー", "購入に失敗しました", RemoveSelf);
			}
			else if(m_args.buyItem.ContainsKey("error_code"))
			{
				string msg = CheckErrorCode((int)m_args.buyItem["error_code"]);
				DI.Container.Get<ModalService>().OpenAlert("購入エラー", msg, RemoveSelf);
			}
			else
			{
				yield return StartCoroutine(MakeItems());
				// The confirm button works only on the success path; on errors only the alert
				// closes the popup.
				view.button.OnClickAsObservable().Subscribe(_ => 
				{
					OnClickConfirmButton();
				});
			}
		}

		/// <summary>
		/// Returns true for failure: a null dictionary, no "result" key, or a false "result".
		/// </summary>
		bool ErrorCheck(JsonDictionary result)
		{
			//resultがkeyにない
			if(result == null || !result.ContainsKey("result"))
			{
				return true;
			}
			//resultがfalse
			if(!(bool)result["result"])
			{
				return true;
			}


			return false;
		}

		/// <summary>
		/// Codes 1 to 5 each map to their own message; any other code, 0 included, gets the
		/// default.
		/// </summary>
		string CheckErrorCode(int errorCode)
		{
			string msg = null;
			switch(errorCode)
			{
				case 1:
					msg = "エルドライトではないアイテムを使用しています";
					break;
				case 2:
					msg = "付与するアイテム・装備が設定されていません。\n運営にご連絡ください。";
					break;
				case 3:
					msg = "イベント期間が切れています";
					break;
				case 4:
					msg = "購入数の上限を超えて購入しようとしております";
					break;
				case 5:
					msg = "お金・魔法石のどちらかが足りません";
					break;
				default:
					msg = "エラーが発生しました";
					break;
			}

			return msg;
		}

		IEnumerator MakeItems()
		{
			int itemCount = 0;
			if(m_items != null)
			{
				foreach(JsonDictionary item in m_items)
				{
					var obj = Instantiate(view.inItemNamePrefab);
					obj.transform.SetParent(view.content);

					var text = obj.GetComponent<Text>();
					// Each line reads "・name xquantity", with quantity cast straight to string.
					text.text = "・" + (string)item["item_name"] + " x" + (string)item["quantity"];
				}
				itemCount = m_items.Count;
			}

			int equipmentCount = 0;
			if(m_equipments != null)
			{
				foreach(JsonDictionary equipment in m_equipments)
				{
					var obj = Instantiate(view.inItemNamePrefab);
					obj.transform.SetParent(view.content);

					var text = obj.GetComponent<Text>();
					text.text = "・" + (string)equipment["equipment_name"] + " x" + (string)equipment["quantity"];
				}
				equipmentCount = m_equipments.Count;
			}

			// One line per entry with no titles, e.g. 20 items + 5 equipments = 25 shows the
			// arrow.
			if(itemCount + equipmentCount  > 24)
			{
				view.arrow.SetActive(true);
			}

			yield break;
		}

		private void OnClickCloseButton() {
			RemoveSelf();
		}

		private void OnClickConfirmButton() {
			RemoveSelf();
		}
	}
}
