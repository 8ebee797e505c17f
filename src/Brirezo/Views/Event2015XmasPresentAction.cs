/*
 * Shows the Christmas tree present popup. OnViewLoad calls GetTreePresent, reads the optional item
 * and recipe collections under present, and counts them together. A count of exactly one fills the
 * single-entry layout. Any other count, zero included, fills the Multiple container with one
 * instantiated ItemText row per entry, recipes first. The main, back and close buttons all just
 * remove this action.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Views;
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Components.UI;
using Brirezo.Views.Event2015Xmas;

namespace Brirezo.Views
{
	public class Event2015XmasPresentAction : Action<Event2015XmasPresentView>
	{
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			//レスポンス取得
			var response = engine.rpc.ObtainResponse();

			//通信開始
			yield return engine.rpc.CallWait(Event15121101.GetTreePresent(), response);

			// The casts assume present holds a dictionary. Either collection may be absent, and it
			// then stays null.
			var present = (JsonDictionary)response.result;
			var items = (JsonCollection)null;
			var recipes = (JsonCollection)null;
			if(present["present"].dictionary.ContainsKey("item"))
			{
				items = (JsonCollection)present["present"].dictionary["item"];
			}
			if(present["present"].dictionary.ContainsKey("recipe"))
			{
				recipes = (JsonCollection)present["present"].dictionary["recipe"];
			}
			// Example: one recipe and two items give 3, so the multiple layout is used. Zero
			// entries also goes there and adds no rows.
			var itemsCount = (items != null ? items.Count : 0) + (recipes != null ? recipes.Count : 0);


			view.button.OnClickAsObservable()
				.Subscribe(_ => {
					this.RemoveSelf();
				});

			view.header.backButton.OnClickAsObservable().Subscribe(_ => 
            {
				this.RemoveSelf();
            });

			view.header.closeButton.OnClickAsObservable().Subscribe(_ => 
            {
				this.RemoveSelf();
            });

			//1つ要素
			if(itemsCount == 1)
			{
				view.One.SetActive(true);
				view.Multiple.SetActive(false);

				// A recipe takes priority in the single layout. A recipe always shows a count of
				// one and hides the type icon.
				if(recipes != null && recipes.Count != 0)
				{
					view.itemIcon.Load(ImageHelper.GetRecipeIconPath((int)recipes[0]["image_id"]));
					view.itemName.text = (string)recipes[0]["recipe_name"];
					view.itemCount.text = "1個";

					//レシピタイプをOFF状態にする
					view.typeIcon.gameObject.SetActive(false);
				}
				else
				{
					view.itemIcon.Load(ImageHelper.GetItemIconPath((int)items[0]["image_id"]));
					view.itemName.text = (string)items[0]["item_name"];
					view.itemCount.gameObject.SetActive(true);
					// quantity is cast to string, so the server must send it as text; "3" becomes
					// "3個".
					view.itemCount.text = (string)items[0]["quantity"] + "個";

					view.typeIcon.gameObject.SetActive(true);
					// usable_type picks the type icon image by key.
					view.typeIcon.selectedKey = (string)items[0]["usable_type"];
				}
			}
			//複数要素
			else
			{
				view.One.SetActive(false);
				view.Multiple.SetActive(true);

				//レシピのアイテム情報を追加していく
				if(recipes != null && recipes.Count >= 1)
				{
					// Rows are parented to Multiple in creation order, so recipe rows come before
					// item rows.
					foreach(JsonDictionary recipe in recipes)
					{
						var itemObj = UnityEngine.Object.Instantiate(view.itemPrefab) as GameObject;
						itemObj.transform.SetParent(view.Multiple.transform);

						var itemText = itemObj.GetComponent<ItemText>();
						itemText.itemName.text = (string)recipe["recipe_name"];
						itemText.itemCount.text = "1個";
					}
				}

				//アイテムのアイテム情報を追加していく
				if(items != null && items.Count >= 1)
				{
					foreach(JsonDictionary item in items)
					{
						var itemObj = UnityEngine.Object.Instantiate(view.itemPrefab) as GameObject;
						itemObj.transform.SetParent(view.Multiple.transform);

						var itemText = itemObj.GetComponent<ItemText>();
						itemText.itemName.text = (string)item["item_name"];
						view.itemCount.gameObject.SetActive(true);
						itemText.itemCount.text = (string)item["quantity"] + "個";
					}
				}
			}

			yield break;
		}
	}
}
