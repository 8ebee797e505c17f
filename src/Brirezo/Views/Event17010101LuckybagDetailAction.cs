/*
 * Shows what a lucky bag contains. It fetches the goods list for the item's item_shop_id by RPC,
 * then fills the view. The list holds an optional warning, a confirmed-items section and a lottery
 * section, each with a "▼" title and one prefab line per entry. A weighted line count decides
 * whether to show the scroll arrow. Both buttons just close the popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Commands;
using UniRx;
using Brirezo.Services;

namespace Brirezo.Views
{
	public class Event17010101LuckybagDetailAction : Action<Event17010101LuckybagDetailView>
	{
		public class Args : ActionArgs
		{
			public readonly JsonDictionary item;

			public Args(JsonDictionary item)
			{
				this.item = item;
			}
		}

		private Args m_args;

		JsonDictionary m_items;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args   = eventData.args as Args;

			var response = engine.rpc.ObtainResponse();
			// The RPC is awaited before anything is filled in; the arrow is then hidden by
			// default.
			yield return engine.rpc.CallWait(Commands.Event17010101.GetLineupGoodsNameList((int)m_args.item["item_shop_id"]), response);

			view.arrow.SetActive(false);
			view.itemIcon.selectedKey = m_args.item["item_shop_id"].ToString();
			view.itemName.text = (string)m_args.item["name"];

			// If the response is not a dictionary, no lists are built, but the buttons are still
			// subscribed.
			if(response.result != null && response.result.IsDictionary && response.result.dictionary != null)
			{
				m_items = response.result.dictionary;
				yield return StartCoroutine(MakeItems());
			}

			view.button.OnClickAsObservable().Subscribe(_ => 
			{
				OnClickConfirmButton();
			});

			view.header.closeButton.OnClickAsObservable().Subscribe(_ => 
			{
				OnClickCloseButton();
			});
		}

		IEnumerator MakeItems()
		{
			if(m_items != null)
			{
				// Estimates rendered lines: the warning and each section title count 3, each entry
				// 1.
				int itemCount = 0;
				if(m_items.ContainsKey("warning_word") && !string.IsNullOrEmpty(m_items["warning_word"].ToString()))
				{
					view.caution.gameObject.SetActive(true);
					view.caution.text = m_items["warning_word"].ToString();
					itemCount += 3;
				}
				else
				{
					view.caution.gameObject.SetActive(false);
				}


				//0:confirmItemsとlotteryItems
				if(m_items.ContainsKey("confirm_item_title") && !string.IsNullOrEmpty(m_items["confirm_item_title"].ToString()))
				{
					view.confirmList.gameObject.SetActive(true);
					view.confirmTitle.text = "▼" + m_items["confirm_item_title"].ToString();
					itemCount += 3;

					foreach(var item in m_items["confirm_item_list"].collection)
					{
						var obj = Instantiate(view.inItemNamePrefab);
						// Each entry line is parented under its section's container, in list
						// order.
						obj.transform.SetParent(view.confirmItems);

						var text = obj.GetComponent<Text>();
						text.text = "・" + (string)item;
						itemCount += 1;
					}
				}
				else
				{
					view.confirmList.gameObject.SetActive(false);
				}

				if(m_items.ContainsKey("lottery_item_title") && !string.IsNullOrEmpty(m_items["lottery_item_title"].ToString()))
				{
					view.lotteryList.gameObject.SetActive(true);
					view.lotteryTitle.text = "▼" + m_items["lottery_item_title"].ToString();
					itemCount += 3;
					foreach(var item in m_items["lottery_item_list"].collection)
					{
						var obj = Instantiate(view.inItemNamePrefab);
						obj.transform.SetParent(view.lotteryItems);

						var text = obj.GetComponent<Text>();
						text.text = "・" + (string)item;
						itemCount += 1;
					}
				}
				else
				{
					view.lotteryList.gameObject.SetActive(false);
				}
				//Scroll確認
				if(itemCount > 24)
				{
					view.arrow.SetActive(true);
				}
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
