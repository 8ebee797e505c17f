/*
 * Drives a two-step screen that attaches expanders to one piece of equipment: first the player
 * picks equipment from a server-loaded list for the current part, then fills its free slots with
 * expanders from a second server-loaded list. A single list view is shared by both steps, and
 * m_EquipmentType decides whether UpdateListItems sorts, filters and renders equipment or
 * expanders. Per-mode sort and filter settings live in _sortFilterSettings and are changed through
 * popups. Pending choices collect in m_selectedExpanders until a confirm popup succeeds, after
 * which Refresh clears the cached lists and reloads both from the server.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using MimeTia;
using Or.Serialization;
using UniRx;
using Or.DI;

using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Views;
using Brirezo.Views.Item;
using Brirezo.Components.UI;
using Brirezo.Components;
using Brirezo.Services;
using Brirezo.Types;


namespace Brirezo.Views.Territory
{
	public class ExpanderSet : Action<AtelierBuildingView>
	{
		public GameObject ListItem;

		public GameObject BoxItems;
		public Brirezo.Components.UI.ScrollRect scrollRect;

		public ItemSortButton itemSortButton;
		public Button currentEquipmentButton;
		public Button changeEquipButton;
		public Button changeExpanderButton;
		public Button removeExpanderButton;
		public Button setExpanderButton;

		public EquipmentDetailPanel currentStatusPanel;
		public EquipmentDetailPanel selectEquipStatus;

		public GameObject currentEquipmentFrame;

		public ExpanderDetailPanel selectExpanderStatus;
		public ExpanderDetailPanel removeExpanderStatus;

		public GameObject selectExpanders;
		public ImageSelector selectExpandersBg;
		public ExpanderBoxList selectExpanderList;
		public ExpanderAddIcon expanderAddIcon;

		public Text selectExpanderCountText;
		public Text expanderLimitText;

		public GameObject confirmPopup;
		public GameObject kinkin;

		public Text kinkinText;

		/// <summary>
		/// Holds sort and filter settings for each mode, looked up by m_EquipmentType. For
		/// equipment, jobId 0 turns off the job filter. For expanders, SortExpanders reads jobId as
		/// a filter code, so the starting value 301 keeps only entries with used_cost above zero.
		/// </summary>
		Dictionary<string, JobSortTypePair> _sortFilterSettings = new Dictionary<string, JobSortTypePair> {
			{ "equipment", new JobSortTypePair(0, "new", "still") },
			{ "expander", new JobSortTypePair(301, "new") },
		};

		static readonly Dictionary<string, Dictionary<string, System.Comparison<JsonDictionary>>>
			SORT_FUNCTIONS = new Dictionary<string, Dictionary<string, System.Comparison<JsonDictionary>>> {
				{ "equipment", EquipmentSorts.compareFunctions },
				{ "expander", ExpanderSorts.compareFunctions }
			};

		/// <summary>
		/// Caches equipment lists by part id, so switching back to a part that was already loaded
		/// does not call the server again.
		/// </summary>
		Dictionary<int, List<JsonDictionary>> m_equipments = new Dictionary<int, List<JsonDictionary>>();
		List<JsonDictionary> m_expanders = new List<JsonDictionary>();

		/// <summary>
		/// Expanders chosen for the selected equipment but not yet confirmed. They are hidden from
		/// the expander list and drawn in selectExpanderList.
		/// </summary>
		List<JsonDictionary> m_selectedExpanders = new List<JsonDictionary>();

		JsonDictionary m_currentEquipment;

		JsonDictionary m_selectedEquipment;
		JsonDictionary m_selectedExpander;
		/// <summary>
		/// An already-placed expander icon picked in selectExpanderList, used either for removal or
		/// as the slot to replace.
		/// </summary>
		JsonDictionary m_removeExpander;

		ExpanderAddIcon m_expanderAddIcon;

		string m_EquipmentType = "equipment";
		int m_partId;

        int m_jobId = 101;
        string m_equipType = "still";

		List<ListItem> _listItems = new List<ListItem>();
		List<JsonDictionary> _items = new List<JsonDictionary>();

		bool m_isAddIconActive = false;

		/// <summary>
		/// True while the pending expander count fits the free slots. SetSelectExpander sets it,
		/// and UpdateConfirmButton uses it to enable the set button.
		/// </summary>
		bool m_canRemove = false;

		/// <summary>
		/// SetButton adds listeners every time it runs, so calling Initialize more than once
		/// registers each handler again.
		/// </summary>
		public void Initialize()
		{
			changeEquipButton.interactable = false;
			ChangeScene1();
			SetButton();
			StartCoroutine(Load());
		}

		/// <summary>
		/// Wraps both loads in the loading modal, loading equipments first and expanders second.
		/// </summary>
		IEnumerator Load()
		{
			Container.Get<ModalService>(null).OpenLoading(null);
			yield return StartCoroutine (LoadEquipments ());
			yield return StartCoroutine (LoadExpanders ());
			Container.Get<ModalService>(null).CloseLoading(false);
		}

		/// <summary>
		/// Ends right after issuing the call, and the list is only filled in the callback.
		/// Equipment is kept only if it has at least one slot still free: slot_count 3 with
		/// used_slot_count 3 is dropped, while slot_count 2 with no used_slot_count key is kept.
		/// </summary>
		IEnumerator LoadEquipments()
		{
			engine.rpc.Call (
				EquipmentBox.GetEquipmentsAtPart (m_partId, true, true),
				delegate(Or.Serialization.JsonObject r) {
					Or.Serialization.JsonCollection collection = (Or.Serialization.JsonCollection)r;
					List<JsonDictionary> list = new List<JsonDictionary>();
					if (collection != null) {
						list = collection.Select(a => (JsonDictionary)a).ToList();
					}

					var equipments = list.Where(i => {
							return i.ContainsKey("slot_count") && (int)i["slot_count"] > 0 &&
							       (!i.ContainsKey("used_slot_count") ||
							        (int)i["used_slot_count"] < (int)i["slot_count"]);
						}
					).ToList();

					m_equipments [m_partId] = equipments;

					UpdateListItems (m_equipments [m_partId]);
				}
			);
			yield break;
		}

		/// <summary>
		/// Rebuilds the visible list from scratch: stops any running "ItemAdd" coroutine, scrolls
		/// back to the top, hides the detail panels and destroys every old row before creating new
		/// ones. Each row's SelectEvent goes to OnSelect, which clears the highlight on all rows.
		/// </summary>
		void SetListItems(List<JsonDictionary> items)
		{
			StopCoroutine ("ItemAdd");
			scrollRect.ResetPosition ();
			selectEquipStatus.gameObject.SetActive (false);
			selectExpanderStatus.gameObject.SetActive (false);
			removeExpanderStatus.gameObject.SetActive (false);
			_listItems.ForEach (a => {Destroy(a.gameObject);});
			_listItems.Clear();
			foreach(var item in items)
			{
				var listItem = CreateListItem(item);
				if (item.ContainsKey("equipment_level")) {
					listItem.SetEquipmentLevel ((int)item ["equipment_level"]);
				}
				_listItems.Add (listItem);
			}
			_listItems.ForEach(a => {
				a.SelectEvent += OnSelect;
			});
		}

		void UpdateListItems(JsonCollection newItems)
		{
			UpdateListItems (newItems.Select (a => (JsonDictionary)a).ToList ());
		}

		/// <summary>
		/// With no argument, it re-renders the last list stored in _items, which lets callers
		/// refresh after a selection change without passing the data again.
		/// </summary>
		void UpdateListItems(List<JsonDictionary> newItems = null)
		{
			if (newItems != null) {
				_items = newItems;
			}

			var filteredItems = new List<JsonDictionary> ();

			switch (m_EquipmentType)
			{
			case "equipment":
				filteredItems = SortEquipments (_items);
				string[] sortTypies = { "weapon", "armor", "accessory" };
				// m_partId indexes this array, so it must be 0, 1 or 2. For example, part 1 gives
				// the sort button "armor".
				itemSortButton.sortType = sortTypies [m_partId];
				itemSortButton.jobId = _sortFilterSettings [m_EquipmentType].jobId;

				// The equipment already locked in for expander setting is left out of the list.
				if (m_selectedEquipment != null) {
					filteredItems.Remove (m_selectedEquipment);
				}
				break;
			case "expander":
				filteredItems = SortExpanders (_items);
				itemSortButton.sortType = "expander";
				itemSortButton.jobId = _sortFilterSettings [m_EquipmentType].jobId;
				// Expanders already pending are removed from the candidates so one cannot be
				// picked twice.
				if (m_selectedExpanders.Count > 0) {
					foreach (var item in m_selectedExpanders) {
						filteredItems.Remove (item);
					}
				}
				break;
			default:
				filteredItems = _items;
				break;
			}

			SetListItems (filteredItems);
		}

		/// <summary>
		/// Applies the job filter, then the equip-state filter, then the sort comparison chosen by
		/// sortType. A jobId of 0 or below keeps every job. "equiped" keeps items whose card_seq_id
		/// is set, "still" keeps items without one, and any other equipType, including null, skips
		/// this step. sortType must be a key in the comparison table, or the dictionary lookup
		/// throws.
		/// </summary>
		List<JsonDictionary> SortEquipments(List<JsonDictionary> items)
		{
			var setting = _sortFilterSettings [m_EquipmentType];

			List<JsonDictionary> filtered = 
				setting.jobId <= 0 ? items.ToList () : items.Where (a => (int)a ["job_id"] == setting.jobId).ToList ();

			switch (setting.equipType) {
			case "equiped":
				filtered = filtered.Where (a => a.ContainsKey("card_seq_id") && a["card_seq_id"] != null).ToList();
				break;
			case "still":
				filtered = filtered.Where (a => !a.ContainsKey("card_seq_id") || a["card_seq_id"] == null).ToList();
				break;
			}

			filtered.Sort(SORT_FUNCTIONS[m_EquipmentType][setting.sortType]);

			return filtered;
		}

		/// <summary>
		/// Here jobId is not a job but a filter code: 301 keeps expanders with used_cost above
		/// zero, 302 keeps those at exactly zero, and any other value keeps all of them.
		/// </summary>
		List<JsonDictionary> SortExpanders(List<JsonDictionary> items)
		{
			var setting = _sortFilterSettings [m_EquipmentType];
			var filtered = new List<JsonDictionary>();

			switch(setting.jobId)
			{
			case 301:
				filtered = items.Where (a => (int)a ["used_cost"] > 0).ToList ();
				break;
			case 302:
				filtered = items.Where (a => (int)a ["used_cost"] == 0).ToList ();
				break;
			default:
				filtered = items.ToList();
				break;
			}
			filtered.Sort(SORT_FUNCTIONS[m_EquipmentType][setting.sortType]);

			return filtered;
		}

		/// <summary>
		/// New rows are parented under BoxItems without keeping world position. Their select and
		/// unselect events feed SelectChangeListIcon and UnSelectChangeListIcon.
		/// </summary>
		ListItem CreateListItem(JsonDictionary item)
		{
			var equipmentItemObj = (GameObject)Instantiate (ListItem);
			var listItem = equipmentItemObj.GetComponent<ListItem> ();
			if (item.ContainsKey ("equipment_level")) {
				listItem.SetEquipmentLevel ((int)item ["equipment_level"]);
			}
			listItem.SetItem (item, false);
			listItem.SelectedEvent += SelectChangeListIcon;
			listItem.UnselectedEvent += UnSelectChangeListIcon;
			equipmentItemObj.transform.SetParent (BoxItems.transform, false);
			return listItem;
		}

		void OnSelect(JsonDictionary item)
		{
			foreach (var listItem in _listItems) {
				listItem.Unselect ();
			}
		}

		List<JsonDictionary> OnFilter(List<JsonDictionary> equipments)
		{
			List<JsonDictionary> results = new List<JsonDictionary>();
			foreach (JsonDictionary equipment in equipments)
			{
				if (m_jobId != 0 && (int)equipment["job_id"] != m_jobId) {
					continue;
				}
				if (m_equipType == "all" || (m_equipType == "equiped" && equipment.ContainsKey("card_seq_id") && equipment["card_seq_id"] != null) || (m_equipType == "still" && !equipment.ContainsKey("card_seq_id") || equipment["card_seq_id"] != null) )
				{
					results.Add(equipment);
				}
			}
			return results;
		}

		/// <summary>
		/// Keeps only expanders that CheckStatus accepts. As with equipments, the result is stored
		/// in the callback, not when the coroutine ends.
		/// </summary>
		IEnumerator LoadExpanders()
		{
			engine.rpc.Call (
				EquipmentExpanderBox.GetExpandersAll (false),
				delegate(Or.Serialization.JsonObject r) {
					Or.Serialization.JsonCollection collection = (Or.Serialization.JsonCollection)r;
					var list = new List<JsonDictionary>();
					if (collection != null) {
						list = collection.Select(a => (JsonDictionary)a).ToList();
					}

					m_expanders = list.Where(i => {
						return CheckStatus(i);}
					).ToList();
				}
			);
			yield break;
		}

		/// <summary>
		/// Adds up the listed stat values, skipping missing or zero ones, and accepts the expander
		/// if the total is positive or it has at least one special. Values are read as strings and
		/// parsed, so attack "5" with defence "-5" sums to 0 and passes only when specials is
		/// non-empty.
		/// </summary>
		bool CheckStatus(JsonDictionary expander)
		{
            var attackCheck = 0;
            string[] keys = { "attack", "defence", "mattack", "mdefence", "accuracy", "evasion", "critical", "max_hp", "str", "inte", "vit", "dex", "agi", "pie", "luk" };

            foreach (string key in keys) {
                if (!expander.ContainsKey (key) || int.Parse((string)expander [key]) == 0) {
                    continue;
                }
                attackCheck += int.Parse((string)expander [key]);
            }

			JsonCollection specials = expander ["specials"].collection;

            return attackCheck > 0 || specials.Count > 0;
		}

		void SetButton()
		{
			selectExpanderList.ClickIconEvent += OnClickSelectExpanderListIcon;
			itemSortButton.onClick.AddListener (() => OnClickSort ());
			currentEquipmentButton.OnClickAsObservable ().Subscribe (_ => OnClickCurrentEquipment ());
			changeEquipButton.OnClickAsObservable ().Subscribe (_ => OnClickChangeButton ());
			changeExpanderButton.OnClickAsObservable ().Subscribe (_ => OnClickChangeExpanderButton());
			removeExpanderButton.OnClickAsObservable ().Subscribe (_ => OnClickRemoveExpanderButton());
			setExpanderButton.OnClickAsObservable ().Subscribe (_ => OnClickSetExpanderButton());
		}

		/// <summary>
		/// The equipment popup returns a result that may also switch m_partId before the new
		/// settings are applied. The expander popup instead reports changes through ChangedEvent,
		/// which OnSortFilterPopup subscribes to once the popup action is created.
		/// </summary>
		IProgress OnClickSort()
		{
			var setting = this._sortFilterSettings [m_EquipmentType];
			AtelierEquipFilterPopupAction.Args args;
			ItemSortFilterAction.Args expanderArgs;
			switch (m_EquipmentType) {
			case "equipment":
				args = new AtelierEquipFilterPopupAction.Args (m_partId, setting.jobId, setting.sortType, setting.equipType);
				return dispatcher.AddPopupAction<AtelierEquipFilterPopupAction> (args,
					null,
					delegate(ActionResult r) {
						AtelierEquipFilterPopupAction.Result result = r as AtelierEquipFilterPopupAction.Result;
						m_partId = result.selectPart;
						OnSortFilterChanged(result.selectJob, result.selectSort, result.selectEquipType);
					}, true
				);
			case "expander":
				expanderArgs = new ItemSortFilterAction.Args (setting.jobId, setting.sortType, setting.equipType);
				return dispatcher.AddPopupAction<ItemExpanderSortFilterAction> (expanderArgs, OnSortFilterPopup, null, true);
			default:
				return null;
			}
		}

		void OnSortFilterPopup(Brirezo.Core.Action action)
		{
			(action as ItemSortFilterAction).ChangedEvent += OnSortFilterChanged;
		}

		/// <summary>
		/// Saves the new settings for the current mode, clears any pending selection in the list,
		/// and plays the tab sound. For equipment, it asks the server again only when the part has
		/// no cached list or an empty one, and otherwise re-renders from the cache.
		/// </summary>
		void OnSortFilterChanged(int jobId, string sortType, string equipType = null)
		{
			this._sortFilterSettings [m_EquipmentType].jobId = jobId;
			this._sortFilterSettings [m_EquipmentType].sortType = sortType;
			this._sortFilterSettings [m_EquipmentType].equipType = equipType;
			changeEquipButton.interactable = false;
			changeExpanderButton.interactable = false;
			selectEquipStatus.gameObject.SetActive (false);
			selectExpanderStatus.gameObject.SetActive (false);
			Container.Get<SoundService>(null).Se.Play (SystemSoundType.Codes.TABCHANGE, true);
			if (m_EquipmentType == "equipment") {
				if (!m_equipments.ContainsKey (m_partId) || m_equipments [m_partId].Count == 0) {
					StartCoroutine (LoadEquipments ());			
				} else {
					UpdateListItems (m_equipments[m_partId]);
				}
			} else {
				UpdateListItems ();
			}
		}

		/// <summary>
		/// Toggles a placed expander as the target for removal or replacement. It first turns off
		/// the add slot, so adding into a free slot and replacing a placed expander are never both
		/// active.
		/// </summary>
		void OnClickSelectExpanderListIcon(ExpanderBoxIcon icon)
		{
			if (m_isAddIconActive) {
				m_expanderAddIcon.UnSelect ();
				m_isAddIconActive = false;
			}
			if (m_removeExpander == icon.expanderInfo) {
				selectExpanderList.UnSelect (icon);
				removeExpanderButton.interactable = false;
				removeExpanderStatus.gameObject.SetActive (false);
				m_removeExpander = null;
			} else {
				selectExpanderList.Select (icon);
				removeExpanderButton.interactable = true;
				removeExpanderStatus.gameObject.SetActive (true);
				removeExpanderStatus.SetItem (icon.expanderInfo);
				m_removeExpander = icon.expanderInfo;
			}
			UpdateExpanderButton ();
		}

		/// <summary>
		/// A null item, sent by UnSelectChangeListIcon, clears the selection for the current mode.
		/// </summary>
		void SelectChangeListIcon(JsonDictionary item)
		{
			switch (m_EquipmentType)
			{
			case "equipment":
				SelectEquipment (item);
				break;
			case "expander":
				SelectExpander (item);
				break;
			}
		}

		void SelectEquipment(JsonDictionary item)
		{
			changeEquipButton.interactable = item != null;
			selectEquipStatus.gameObject.SetActive (item != null);
			selectEquipStatus.SetItem (item);
			// This only marks the highlighted candidate; OnClickChangeButton later copies it into
			// m_selectedEquipment.
			m_currentEquipment = item;
		}

		void SelectExpander(JsonDictionary item)
		{
			selectExpanderStatus.gameObject.SetActive (item != null);
			selectExpanderStatus.SetItem (item);
			m_selectedExpander = item;
			UpdateExpanderButton();
		}

		void UnSelectChangeListIcon(JsonDictionary item)
		{
			SelectChangeListIcon (null);
		}

		/// <summary>
		/// Goes back to step one and shows the cached list for the current part.
		/// m_selectedEquipment is still set, so that equipment stays left out of the list.
		/// </summary>
		void OnClickCurrentEquipment()
		{	
			m_EquipmentType = "equipment";
			ChangeScene1 ();
			UpdateListItems (m_equipments[m_partId]);
		}

		/// <summary>
		/// Moves to step two. m_selectedEquipment and m_EquipmentType must be set before
		/// UpdateListItems and SetSelectExpander, which read them to pick expander filtering and to
		/// count slots.
		/// </summary>
		void OnClickChangeButton()
		{
			if (m_currentEquipment == null) {
				return;
			}
			changeEquipButton.interactable = false;
			currentEquipmentFrame.gameObject.SetActive (false);
			currentStatusPanel.gameObject.SetActive (true);
			currentStatusPanel.SetItem (m_currentEquipment);
			m_selectedEquipment = m_currentEquipment;
			m_removeExpander = null;
			selectExpanderList.Refresh (null);
			m_EquipmentType = "expander";
			UpdateListItems (m_expanders);
			ChangeScene2 ();
			SetSelectExpander ();
			UpdateConfirmButton ();
		}

		/// <summary>
		/// Rebuilds the slot view for the selected equipment. Free slots are slot_count minus
		/// used_slot_count, and the pending count must not go over that. Placeholder icons fill
		/// indexes from pending plus used up to slot_count, and only the first is a live add icon,
		/// which starts selected. Example: slot_count 4, used 1, pending 1 gives limit text "3",
		/// m_canRemove true, and placeholders at indexes 2 and 3.
		/// </summary>
		public void SetSelectExpander()
		{
			m_expanderAddIcon = null;
			m_isAddIconActive = false;
			m_removeExpander = null;
			m_selectedExpander = null;
			int usedSlotCount = m_selectedEquipment.ContainsKey("used_slot_count")?(int)m_selectedEquipment["used_slot_count"]:0;
			int limitCount = (int)m_selectedEquipment["slot_count"];
			int selectCount = m_selectedExpanders.Count;
			m_canRemove = selectCount <= (limitCount - usedSlotCount);
			expanderLimitText.text = (limitCount - usedSlotCount).ToString();
			selectExpanderCountText.text = selectCount.ToString();
			selectExpanderCountText.color = m_canRemove ? Color.white : Color.red;
			selectExpanderList.Initialize (new JsonCollection (m_selectedExpanders));
			bool isAdd = true;
			for (int i = 0; i < limitCount; i++) {
				if ((selectCount + usedSlotCount) <= i) {
					var addIconObj = (ExpanderAddIcon)Instantiate (expanderAddIcon);
					var addIcon = addIconObj.GetComponent<ExpanderAddIcon> ();
					addIcon.Initialize (isAdd);
					if (isAdd) {
						m_expanderAddIcon = addIcon;
						m_expanderAddIcon.Select ();
						m_expanderAddIcon.addButton.OnClickAsObservable ().Subscribe (_ => OnClickExpanderAddIcon ());
						m_isAddIconActive = true;
					}
					addIcon.transform.SetParent (selectExpanderList.placeHolder.transform, false);
					isAdd = false;
				}
			}
			UpdateExpanderButton ();
		}
		/// <summary>
		/// Toggles the add slot on and off. Any placed icon that was selected is unselected first,
		/// keeping add and replace mutually exclusive.
		/// </summary>
		void OnClickExpanderAddIcon()
		{
			if (selectExpanderList.selectedIcon) {
				selectExpanderList.UnSelect (selectExpanderList.selectedIcon);
				m_removeExpander = null;
				removeExpanderStatus.gameObject.SetActive (false);
			}

			if (m_isAddIconActive) {
				m_expanderAddIcon.UnSelect ();
				m_isAddIconActive = false;
			} else {
				m_expanderAddIcon.Select ();
				m_isAddIconActive = true;
			}
			UpdateExpanderButton ();
		}

		/// <summary>
		/// Needs a candidate expander plus either the add slot or a selected placed icon. If a
		/// placed expander is marked, entries with its expander_seq_id are dropped before the
		/// candidate is appended, which turns the action into a replacement.
		/// </summary>
		void OnClickChangeExpanderButton()
		{
			if (m_selectedExpander == null || (!m_isAddIconActive && selectExpanderList.selectedIcon == null)) {
				return;
			}
			var selectedExpanderSeqId = selectExpanderList.selectedIcon?(int)selectExpanderList.selectedIcon.expanderInfo["expander_seq_id"]:0;
			if (m_removeExpander != null) {
				m_selectedExpanders = m_selectedExpanders.Where (i => m_removeExpander ["expander_seq_id"] != i ["expander_seq_id"]).ToList ();
			}
			m_selectedExpanders.Add (m_selectedExpander);
			selectExpanderStatus.gameObject.SetActive (false);
			removeExpanderStatus.gameObject.SetActive (false);
			SetSelectExpander ();
			// Called after SetSelectExpander so the list hides the updated pending set.
			UpdateListItems ();
			UpdateConfirmButton ();
		}

		void OnClickRemoveExpanderButton()
		{
			if (m_removeExpander == null) {
				return;
			}
			removeExpanderButton.interactable = false;
			m_selectedExpanders = m_selectedExpanders.Where (i => m_removeExpander ["expander_seq_id"] != i ["expander_seq_id"]).ToList ();
			selectExpanderStatus.gameObject.SetActive (false);
			removeExpanderStatus.gameObject.SetActive (false);
			SetSelectExpander ();
			UpdateListItems ();
			UpdateConfirmButton ();
		}

		/// <summary>
		/// Depends on m_canRemove as last computed by SetSelectExpander, so it must run after that
		/// call. The background key becomes "True" or "False".
		/// </summary>
		void UpdateConfirmButton()
		{
			kinkin.gameObject.SetActive (m_selectedExpanders.Count == 0);
			confirmPopup.gameObject.SetActive (m_selectedExpanders.Count > 0);
			setExpanderButton.interactable = m_canRemove;
			selectExpandersBg.selectedKey = m_canRemove.ToString ();
		}

		void UpdateExpanderButton()
		{
			changeExpanderButton.interactable = (m_isAddIconActive || m_removeExpander != null) && m_selectedExpander != null;
			removeExpanderButton.interactable = m_removeExpander != null;
		}

		void ChangeScene1()
		{
			selectEquipStatus.gameObject.SetActive (false);
			selectExpanders.gameObject.SetActive (false);
			selectExpanderStatus.gameObject.SetActive (false);
			removeExpanderStatus.gameObject.SetActive (false);
			confirmPopup.gameObject.SetActive (false);
			currentEquipmentFrame.gameObject.SetActive (true);
			kinkin.gameObject.SetActive (true);
			kinkinText.text = "まず、装備を選択するぞ。";
		}

		void ChangeScene2()
		{
			selectEquipStatus.gameObject.SetActive (false);
			selectExpanders.gameObject.SetActive (true);
			kinkinText.text = "次に、セットしたい輝章を選択だ。";
		}

		/// <summary>
		/// The equipment and pending list are copied before being handed to the confirm popup.
		/// Refresh runs only if the popup reports success.
		/// </summary>
		void OnClickSetExpanderButton()
		{
			var popup = new JsonDictionary (m_selectedEquipment);
			var expanders = new List<JsonDictionary> (m_selectedExpanders);
			var args = new ExpanderSetConfirmAction.Args (popup, expanders);
			dispatcher.AddPopupAction<ExpanderSetConfirmAction> (args,
				null,
				delegate(ActionResult r) {
					ExpanderSetConfirmAction.Result result = r as ExpanderSetConfirmAction.Result;
					if (result.success) {
						Refresh ();
					}
				}, true
			);
		}

		/// <summary>
		/// Resets to step one and reloads both lists from the server. It expects an entry for
		/// m_partId to already exist in m_equipments.
		/// </summary>
		void Refresh()
		{
			m_EquipmentType = "equipment";
			m_equipments [m_partId].Clear (); 
			m_expanders.Clear ();
			m_selectedExpanders.Clear ();
			currentStatusPanel.SetItem ((JsonDictionary)null);
			ChangeScene1 ();
			StartCoroutine (Load ());
		}

		/// <summary>
		/// Mutable settings holder, edited in place by OnSortFilterChanged. equipType stays null
		/// for the expander mode.
		/// </summary>
		class JobSortTypePair
		{
			public int jobId;
			public string sortType;
			public string equipType;
			public JobSortTypePair(int jobId, string sortType, string equipType = null)
			{
				this.jobId = jobId;
				this.sortType = sortType;
				this.equipType = equipType;
			}
		}
	}
}
