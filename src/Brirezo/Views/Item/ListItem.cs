/*
 * Shows one item record in a list cell and handles its selection state. SetItem stores the record
 * and draws all the badges from its keys. It then runs UsedItem, which can also be called later
 * with another record to refresh the "in use" badge. A click toggles the selection highlight. On
 * selecting, it raises SelectEvent before the highlight is shown and SelectedEvent after. On
 * deselecting it raises UnselectedEvent. Every event carries the stored record.
 */
using System;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Or.Serialization;
using Or.DI;
using Brirezo.Components.UI;

namespace Brirezo.Views.Item
{
	public class ListItem : MonoBehaviour
	{
	    public ImageLazyLoader icon;
	    public GameObject selectedGrow;
	    public GameObject quantityArea;
	    public NumericText quantity;
		public GameObject prefix;
        public Button button;
		public GameObject newIcon;
		public GameObject useImg;
		/// <summary>
		/// The record last given to SetItem or setItemJson. UsedItem reads its item_id, so it must
		/// be set before UsedItem runs.
		/// </summary>
		JsonDictionary _item;
		public Text LargeBossEqLvText;
		public GameObject lockedIcon;
		public GameObject equipedIcon;
		public GameObject extended;
		/// <summary>
		/// Filled from the record's tags in SetItem. These values are not cleared when a record has
		/// no tags, so they keep the earlier record's values.
		/// </summary>
		public string tag_name;
		public int tag_priority;

		public event Action<JsonDictionary> SelectEvent;
		public event Action<JsonDictionary> SelectedEvent;
		public event Action<JsonDictionary> UnselectedEvent;

		public void setItemJson(JsonDictionary item)
		{
			_item = item;
		}

		public JsonDictionary getItemJson ()
		{
			return _item;
		}

	    public bool selected
	    {
	        // The highlight object doubles as the selection state, so anything that toggles
	        // selectedGrow also changes this value.
	        get { return selectedGrow.activeSelf; }
	    }

		private void Start()
		{
			button.onClick.AddListener(OnClick);
		}

	    public void Unselect()
	    {
	        // UnselectedEvent is raised only when the item was selected, so calling this on an
	        // unselected item does nothing.
	        if (selectedGrow.activeSelf)
	        {
	            selectedGrow.SetActive(false);
	            OnUnselected();
	        }
	    }

        public void SetEquipmentLevel(int level)
        {
			// The label is hidden first and shown again only for a level above 0, so a level of 0
			// or less leaves it hidden.
			LargeBossEqLvText.gameObject.SetActive (false);
			if(level > 0){
				LargeBossEqLvText.gameObject.SetActive(true);
				LargeBossEqLvText.text = "Lv" + level.ToString ();
			}
        }

		public void SetItem(JsonDictionary item, bool selected=false)
		{
			// A missing quantity counts as 0, which hides the quantity area.
			int quantityValue = (!item.ContainsKey ("quantity") ? 0 : (int)item ["quantity"]);
			quantityArea.SetActive (quantityValue > 0);
			// The display is capped at 999. A quantity of 1500 shows 999 with the sign allowed and
			// the prefix hidden. A quantity of 5 shows 5 with the prefix visible.
			quantity.number = System.Math.Min(quantityValue, 999);
			quantity.allowSign = (quantityValue > 999);
			if(quantityValue > 999){
				prefix.SetActive(false);
			}else{
				prefix.SetActive(true);
			}
	        icon.Load(GetIconPath(item), -1f, false);
			// The record must contain "new", since it is cast without a key check. Any nonzero
			// value shows the badge.
			newIcon.SetActive (!((int)item ["new"] == 0));

	        selectedGrow.SetActive(selected);
	
			if(lockedIcon != null && item.ContainsKey("locked")){
				// The locked badge is shown only when the value is exactly 1.
				lockedIcon.SetActive((int)item ["locked"] == 1);
			}

			if (equipedIcon != null && item.ContainsKey ("card_seq_id")) {
				// The equipped badge shows when card_seq_id holds any non-null value. A key
				// holding null hides it.
				if (item ["card_seq_id"] != null) {
					equipedIcon.SetActive (true);
				} else {
					equipedIcon.SetActive (false);
				}
			}
			if (item.ContainsKey ("is_extended")) {
				extended.SetActive ((bool)item ["is_extended"]);
			}
			if (item.ContainsKey ("tags")) {
				var x = (JsonCollection)item ["tags"];
				if (x != null) {
					// When there are several dictionary tags, the last one that carries each key
					// supplies tag_name and tag_priority.
					foreach (var i in x) {
						if (i.IsDictionary) {
							var tag = (JsonDictionary)i;
							if(tag.ContainsKey("tag_name")) {
								tag_name = (string)tag ["tag_name"];
							}
							if(tag.ContainsKey("priority")) {
								tag_priority = (int)tag ["priority"];
							}
						}
					}
				}
			} 
			// _item is stored before UsedItem runs because UsedItem compares the incoming item_id
			// with _item's.
			_item = item;
			UsedItem (item);
		}
		public void UsedItem(JsonDictionary item){
			if (item == null) {
				return;
			}
			// A record for another item_id is ignored, so a broadcast of one used item only
			// updates the matching cell. A record without item_id is never filtered out.
			if (item.ContainsKey ("item_id")) {
				if ((int)item ["item_id"] != (int)_item ["item_id"]) {
					return;
				}
			}

			// The badge is shown only for effect_type 9, and only when the user's status already
			// lists an effect with that same effect_type.
			if (item.ContainsKey ("effect_type") && (int)item ["effect_type"] == 9) {
				var userStatus = Container.Get<UserService>(null).status;
				//ユーザーが所得しているステータス取得
				var isGetItem = userStatus.effects.Where(i => (int)i["effect_type"] == (int)item["effect_type"]).FirstOrDefault();
				if( isGetItem != null ){
					useImg.SetActive(true);
				} else {
					useImg.SetActive(false);
				}
			} else {
				useImg.SetActive(false);
			}
		}


		private string GetIconPath(JsonDictionary item)
	    {
	        // The keys are checked in order: equipment, expander, rune. The first one found
	        // decides the path builder and uses icon_id. Any other record uses image_id.
	        if (item.ContainsKey("equipment_id"))
	        {
	            return ImageHelper.GetEquipmentIconPath((int)item["icon_id"]);
	        }
	        if (item.ContainsKey("expander_id"))
	        {
	            return ImageHelper.GetExpanderIconPath((int)item["icon_id"]);
	        }
	        if (item.ContainsKey("rune_id"))
	        {
	            return ImageHelper.GetRuneIconPath((int)item["icon_id"]);
	        }

	        return ImageHelper.GetItemIconPath((int)item["image_id"]);
	    }

	    private void OnClick()
	    {
	        // This is the new state. SelectEvent is raised while the highlight is still off, so
	        // its handlers see the item as unselected, for example while they clear other cells.
	        var selected = !selectedGrow.activeSelf;
	        if (selected)
	        {
	            OnSelect();
	        }
	        selectedGrow.SetActive(selected);
	        if (selected)
	        {
	            OnSelected();
	        }
	        else
	        {
	            OnUnselected();
	        }
	    }

	    private void OnSelect()
	    {
	        if (SelectEvent != null)
	        {
	            SelectEvent(_item);
	        }
	    }

	    private void OnSelected()
	    {
	        if (SelectedEvent != null)
	        {
	            SelectedEvent(_item);
	        }
	    }

	    private void OnUnselected()
	    {
	        if (UnselectedEvent != null)
	        {
	            UnselectedEvent(_item);
	        }
	    }

	}

}
