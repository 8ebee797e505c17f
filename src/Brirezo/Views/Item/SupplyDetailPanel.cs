/*
 * Shows one supply item's details and decides whether its use button is enabled. SetItem stores
 * the item, fills the display and toggles the in-use marker from the user's active effects. It
 * then sets interactability from a global effect check and CanUse, which reads the stored item and
 * the user's status and resources through Container.Get<UserService>(). Pressing the button only
 * raises UseEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Brirezo.Components.UI;
using Or.DI;
using Or.Serialization;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Models;
using UniLinq;

namespace Brirezo.Views.Item
{
	public class SupplyDetailPanel : DetailPanel
	{
		public GameObject layout;
		public ImageLazyLoader icon;
		public Text itemName;
		public Text description;
		public NumericText quantity;
		public Button useButton;
		public GameObject usedObj;

		private JsonDictionary _item;

		public event Action UseEvent;

		void Awake()
		{
			layout.SetActive(false);
			useButton.onClick.AddListener(OnClickUse);
		}

		private void OnClickUse()
		{
			if (UseEvent != null)
				UseEvent();
		}

		/// <summary>
		/// The checks run in order: no item or usable_type 0 blocks use; a daily limit applies only
		/// when day_max_count is present and positive; togglable items are allowed before any
		/// effect check; effect types 10 to 25 defer to resource checks; all other items are
		/// allowed only if no active effect shares their effect_type.
		/// </summary>
		private bool CanUse()
		{
			if (_item == null) 
				return false;
			if ((int)_item ["usable_type"] == 0) 
				return false;
			if (_item.ContainsKey("day_max_count") && (int)_item["day_max_count"] > 0 && (int)_item ["day_use_count"] >= (int)_item ["day_max_count"])
				return false;
			if ((int)_item ["togglable"] != 0)
				return true;
			if ((int)_item ["effect_type"] >= 10 && (int)_item ["effect_type"] <= 25 ) {
				return CanRecoverItemUse ();
			}
			if (Container.Get<UserService>().status.effects.All(a=> (int)a["effect_type"] != (int)_item ["effect_type"])) {
				return true;
			}
				
			return false;
		}

		/// <summary>
		/// Types 10 to 15 and 20 to 25 map to the same resources in the same order, while 16 to 19
		/// fall to the default and are allowed.
		/// </summary>
		private bool CanRecoverItemUse(){
			switch ((int)_item ["effect_type"]) {
			case 10:
				return CheckResourceTypeUse ("food");
			case 11:
				return CheckResourceTypeUse ("iron");
			case 12:
				return CheckResourceTypeUse ("wood");
			case 13:
				return CheckResourceTypeUse ("stone");
			case 14:
				return CheckResourceTypeUse ("without_food");
			case 15:
				return CheckResourceTypeUse ("all");
			case 20:
				return CheckResourceTypeUse ("food");
			case 21:
				return CheckResourceTypeUse ("iron");
			case 22:
				return CheckResourceTypeUse ("wood");
			case 23:
				return CheckResourceTypeUse ("stone");
			case 24:
				return CheckResourceTypeUse ("without_food");
			case 25:
				return CheckResourceTypeUse ("all");
			default:
				return true;
			}
		}

		/// <summary>
		/// Use is blocked only when the stored amount exceeds its maximum, for example wood 1200
		/// with maxWood 1000. For without_food and all, every listed resource must exceed its
		/// maximum.
		/// </summary>
		private bool CheckResourceTypeUse(string resourceType){
			var resource = Container.Get<UserService>().resource;
			switch (resourceType) {
			case "food": 
				if (resource.maxFood < resource.food)
					return false;
				break;
			case "wood": 
				if (resource.maxWood < resource.wood)
					return false;
				break;
			case "iron": 
				if (resource.maxIron < resource.iron)
					return false;
				break;
			case "stone":
				if (resource.maxStone < resource.stone)
					return false;
				break;
			case "without_food":
				if ((resource.maxWood < resource.wood) && (resource.maxIron < resource.iron) && (resource.maxStone < resource.stone))
					return false;
				break;
			case "all": 
				if ((resource.maxWood < resource.wood) && (resource.maxIron < resource.iron) && (resource.maxStone < resource.stone) && (resource.maxFood < resource.food))
					return false;
				break;
			}
			return true;
		}

		public override void SetItem(JsonDictionary item)
		{
			_item = item;

			if (item == null)
			{
				layout.SetActive(false);
				return;
			}

			layout.SetActive(true);
			icon.Load(ImageHelper.GetItemIconPath((int)item["image_id"]), -1f, false);
			itemName.text = (string)item["item_name"];
			description.text = (string)item["description"];
			quantity.number = item.ContainsKey("quantity") ? (int)item["quantity"] : 0;
			// For effect type 9, usedObj is shown when an active effect carries this item's
			// item_id.
			if ((int)_item ["effect_type"] == 9) {
				UserStatus userStatus = Container.Get<UserService>().status;
				JsonDictionary equing = (JsonDictionary)userStatus.effects.Where(i => {
					return (int)i["item_id"] == (int)_item ["item_id"];
				}).FirstOrDefault();
				if (equing != null) {
					usedObj.SetActive(true);
				} else {
					usedObj.SetActive(false);
				}
			} else if ((int)_item ["effect_type"] == 603){
				UserStatus userStatus = Container.Get<UserService>().status;
				// For effect type 603, a defcon level of zero or less disables use and returns
				// early, skipping the checks below.
				if (userStatus.dungeon_defcon_level <= 0){
					useButton.interactable = false;

					return;
				}
			} else {
				usedObj.SetActive(false);
			}
				
			if(!Brirezo.Exclusion.Everyone.Item.CheckEveryoneEffect((int)item ["effect_type"])){
				useButton.interactable = false;	
			}else{
				useButton.interactable = CanUse();
			}
		}
	}
}
