/*
 * A selectable list entry that shows an event item or piece of equipment from its JSON record: an
 * icon, an optional level label and a selection glow. The SetLargeBoss methods fill it in, SetNone
 * darkens it as an empty slot, and the ID-matched methods change only the entry whose stored
 * record carries the given ID. Clicking toggles the glow and raises the two selection events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;
using Or.Serialization;
using Brirezo.Components;

namespace Brirezo.Views.Item
{
	public class Event17072801ListItem : ListItem
	{
		public JobIcon jobIcon;
		public Text text_LV;

		public event Action<JsonDictionary> SelectEvent;

		public event Action<JsonDictionary> SelectedEvent;

		public void setText(string text)
		{
			if(text_LV != null){
				text_LV.text = text;
			}
		}

		void Start()
		{
			// Clicks are routed through OnClick, so the glow and the events always change
			// together.
			button.onClick.AddListener(OnClick);
		}

		/// <summary>
		/// Returns the stored record only when its "item_id", held as a string and parsed to long,
		/// equals itemID; any other entry returns null.
		/// </summary>
		public JsonDictionary GetLargeBossJsonDict(long itemID){
			JsonDictionary jd = null;
			if(itemID == long.Parse((string)getItemJson()["item_id"])){
				jd = getItemJson ();
			}
			return jd;
		}

		public void SetItemButtonInteractable(bool isActive,long itemID){
			if(itemID == long.Parse((string)getItemJson()["item_id"])){
				button.interactable = isActive;
			}
		}

		/// <summary>
		/// Matches on "equipment_id" instead of "item_id", so it only applies to entries built from
		/// equipment records.
		/// </summary>
		public void SetEquipmentButtonLvReset(long itemID){
			if(itemID == long.Parse((string)getItemJson()["equipment_id"])){
				setText("Lv -");
			}
		}

		public void setJobIcon(){
			jobIcon.gameObject.SetActive (true);
			jobIcon.Initialize((int)getItemJson()["job_id"]);
		}

		string GetEquipmentIconPath (JsonDictionary item)
		{
			// Equipment records take their icon from "icon_id"; any other record falls back to an
			// item icon from "image_id".
			if (item.ContainsKey("equipment_id")) {
				return ImageHelper.GetEquipmentIconPath ((int)item ["icon_id"]);
			} else {
				return ImageHelper.GetItemIconPath ((int)item ["image_id"]);
			}
		}

		string GetItemsIconPath (JsonDictionary item)
		{
			return ImageHelper.GetItemIconPath ((int)item ["image_id"]);
		}

		public void SetLargeBossEquipments(JsonDictionary item, bool selected = false){

			// The level is read as a string for the label but cast to int for the test, so level 0
			// first shows "Lv0" and is then replaced by "Lv -".
			setText("Lv"+(string)item["equipment_level"]);
			if((int)item["equipment_level"] < 1){
				setText("Lv -");
			}

			icon.Load (GetEquipmentIconPath (item), -1.0f, false);
			selectedGrow.SetActive(selected);
			setItemJson(item);
			UsedItem(item);

			// Restores an opaque white tint, which undoes the black tint that SetNone applies to
			// an empty slot.
			icon.GetComponentInChildren<Brirezo.Components.UI.Image>().color = new Color(1f,1f,1f,1f);

		}

		public void SetLargeBossItem(JsonDictionary item, bool selected = false){

			setText(string.Empty);

			icon.Load(GetItemsIconPath(item), -1.0f, false);
			selectedGrow.SetActive(selected);
			setItemJson(item);
			UsedItem(item);
			icon.GetComponentInChildren<Brirezo.Components.UI.Image>().color = new Color(1f,1f,1f,1f);
		}

		public void SetNone(){

			setText(string.Empty);

			icon.GetComponentInChildren<Brirezo.Components.UI.Image>().color = new Color(0f,0f,0f,1f);
		}

		private void OnClick()
		{
			// The new state is the opposite of the glow's current visibility. SelectEvent fires
			// before the glow turns on and SelectedEvent fires after it, so handlers of the first
			// see the entry still unselected.
			bool isSelected = !selectedGrow.activeSelf;
			if (isSelected)
			{
				OnSelect();
			}

			this.selectedGrow.SetActive(isSelected);
			if (isSelected)
			{
				OnSelected();
			}
			else
			{
				OnUnselected();
			}
		}

		public void Grow(bool isActive){
			selectedGrow.SetActive(isActive);
		}

		void OnSelect()
		{
			if (SelectEvent != null)
			{
				SelectEvent(getItemJson());
			}
		}

		void OnSelected()
		{
			if (SelectedEvent != null)
			{
				SelectedEvent(getItemJson());
			}
		}

		void OnUnselected()
		{
		}
	}
}
