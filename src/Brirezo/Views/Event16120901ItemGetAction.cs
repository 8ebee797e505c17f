/*
 * Shows one reward in a popup, an item or a piece of equipment, taken from the first entry of the
 * passed collection, and closes on the button.
 */
using Or.DI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using System.Collections;
using Brirezo.Commands;
using Brirezo.Helpers;
using UniRx;
using UnityEngine.UI;
using UnityEngine;

namespace Brirezo.Views
{
	public class Event16120901ItemGetAction : Action<Event16120901ItemGetView>
	{
		public class Args : ActionArgs
		{
			public readonly JsonCollection items;

			public Args(
				JsonCollection items
			)
			{
				this.items = items;
			}
		}



		private Args m_args;
		
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;
			// With no args or no collection, a placeholder count and name are shown.
			if (m_args == null || m_args.items == null) {
				view.itemCount.text = "00";
				view.itemName.text = "アイテム名";
			} else {
				// Only the first entry is shown; an entry with both name keys ends up as
				// equipment, because that block runs second.
				var item = m_args.items[0].dictionary;
				if (item.ContainsKey("item_name")) {
					view.itemName.text = (string)item["item_name"];
					// Usable type 0 hides the type image; any other value selects it by the number
					// as text.
					if((int)item["usable_type"] != 0){
						view.itemType.selectedKey = item["usable_type"].ToString();
					}else{
						view.itemType.gameObject.SetActive(false);
					}
					view.icon.Load (ImageHelper.GetItemIconPath ((int)item["image_id"]));
				}
				if (item.ContainsKey("equipment_name")) {
					view.itemName.text = (string)item["equipment_name"];
					view.itemType.selectedKey = "3";
					view.icon.Load (ImageHelper.GetEquipmentIconPath ((int)item["icon_id"]));
				}
				// A quantity of 5 shows 5 with the counter suffix; a missing or zero quantity
				// shows 1.
				if (item.ContainsKey("quantity") && (int)item["quantity"] > 0) {
					view.itemCount.text = item["quantity"].ToString() + "個";
				} else {
					view.itemCount.text = "1個";
				}
			}
			view.button.OnClickAsObservable()
				.Subscribe(_ => { OnClickConfirmButton(); });
			yield break;
		}

		private void OnClickConfirmButton()
		{
			RemoveSelf ();
		}
	}
}
