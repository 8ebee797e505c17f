/*
 * Displays one boss-gate list entry, either an equipment piece with a level label or a plain item,
 * and lets the user toggle its highlight. SetLargeBossEquipments and SetLargeBossItem load the
 * icon and store the entry's JSON through setItemJson. Later lookups act only when an id in that
 * stored JSON matches the id they are given. Clicking flips selectedGrow and raises SelectEvent
 * before the highlight turns on and SelectedEvent after it; turning the highlight off raises
 * neither.
 */
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Types;
using Brirezo.Models;
using Or.Serialization;
using Or.DI;
using Brirezo.Services;
using Brirezo.Views;
using System;

namespace Brirezo.Views.Item
{
	public class LargeBossListItem : ListItem
	{
		public event System.Action<JsonDictionary> SelectEvent;
		public event System.Action<JsonDictionary> SelectedEvent;

		public JobIcon jobIcon;
		public Text text_LV;

		public void setText(string text)
		{
			if (text_LV != null)
			{
				text_LV.text = text;

			}
			return;
		}
		void Start()
		{
			button.onClick.AddListener(OnClick);
		}

		/// <summary>
		/// Returns the stored entry only when its "item_id" string parses to itemID, otherwise
		/// null; the stored item_id must be a numeric string or long.Parse throws.
		/// </summary>
		public JsonDictionary GetLargeBossJsonDict(long itemID)
        {
			JsonDictionary _itemJson = null;
			if(itemID == long.Parse((string)getItemJson()["item_id"]))
            {
				_itemJson = getItemJson();
            }
            return _itemJson;
        }

		public void SetItemButtonInteractable(bool isActive,long itemID)
        {

            if(itemID == long.Parse((string)getItemJson()["item_id"]))
            {
				button.interactable = isActive;
            }
		}

		/// <summary>
		/// Matches on "equipment_id", not "item_id", so only equipment entries respond; the label
		/// becomes the same "Lv -" used for levels below 1.
		/// </summary>
		public void SetEquipmentButtonLvReset(long itemID)
        {
			if (itemID == long.Parse((string)getItemJson()["equipment_id"]))
			{
				setText("Lv -");
			}
		}

		public void setJobIcon()
		{
			jobIcon.gameObject.SetActive(true);

			int jobID = (int)getItemJson()["job_id"];

			jobIcon.Initialize(jobID);
		}
		/// <summary>
		/// Entries with "equipment_id" use "icon_id" with the equipment icon path; all others use
		/// "image_id" as an item icon.
		/// </summary>
		private string GetEquipmentIconPath(JsonDictionary item)
		{

			if (item.ContainsKey("equipment_id"))
			{
				return ImageHelper.GetEquipmentIconPath((int)item["icon_id"]);
			}
			else
			{
				return ImageHelper.GetItemIconPath((int)item["image_id"]);
			}

		}
		private string GetItemsIconPath(JsonDictionary item)
		{

			return ImageHelper.GetItemIconPath((int)item["image_id"]);
		}

		/// <summary>
		/// Example: equipment_level "3" shows "Lv3"; level 0 first writes "Lv0" and is then
		/// overwritten with "Lv -". Entries without the key get an empty label.
		/// </summary>
		public void SetLargeBossEquipments(JsonDictionary item, bool selected = false)
		{
			if (item.ContainsKey("equipment_level"))
			{
				setText("Lv" + (string)item["equipment_level"]);

				if ((int)item["equipment_level"] < 1)
				{
					setText("Lv -");
				}

			}
			else
			{
				setText(string.Empty);
			}

			icon.Load(GetEquipmentIconPath(item));
			selectedGrow.SetActive(selected);

			setItemJson(item);


			UsedItem(item);

			// Resets the tint to opaque white, undoing the black tint that SetNone applies, so a
			// reused list item shows its icon normally.
			icon.GetComponentInChildren<Brirezo.Components.UI.Image>().color = new Color(1, 1, 1, 1);
		}

		public void SetLargeBossItem(JsonDictionary item, bool selected = false)
		{
			setText(string.Empty);
			icon.Load(GetItemsIconPath(item));
			selectedGrow.SetActive(selected);

			setItemJson(item);


			UsedItem(item);

			icon.GetComponentInChildren<Brirezo.Components.UI.Image>().color = new Color(1, 1, 1, 1);

		}
		public void SetNone()
		{
			setText(string.Empty);

			// Tints the icon black without clearing the stored JSON or the loaded image.
			icon.GetComponentInChildren<Brirezo.Components.UI.Image>().color = new Color(0, 0, 0, 1);

		}

		private void OnClick()
		{
			// The new state is the inverse of the current highlight, so each click toggles it.
			bool isOn = !selectedGrow.activeSelf;

			// SelectEvent fires while selectedGrow is still inactive, so its handlers run before
			// the highlight appears.
			if (isOn)
			{
				OnSelect();
			}

			selectedGrow.SetActive(isOn);

			if (isOn)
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
			SelectEvent?.Invoke(getItemJson());
		}
		private void OnSelected()
		{
			SelectedEvent?.Invoke(getItemJson());
		}
		private void OnUnselected()
		{

		}


		public void Grow(bool isActive)
		{
			selectedGrow.SetActive(isActive);
		}



	}
}
