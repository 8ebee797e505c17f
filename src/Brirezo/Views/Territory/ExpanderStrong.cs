/*
 * Runs a two-step strengthening screen: the player first picks an expander from a list, then fills
 * up to six rune slots on it and confirms. Initialize resets to the expander step, wires the
 * buttons and loads expanders and runes through RPC calls. Selecting an expander and pressing
 * change switches m_EquipmentType to "rune", and from then on the shared list, sort settings and
 * selection handlers act on runes. Each rune change rebuilds the slots, then recomputes multiply
 * eligibility, capacity, cost totals and confirm state in that order, because each later step
 * reads flags set by the earlier ones.
 */
using Or.DI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using MimeTia;

using Brirezo;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Views.Item;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Net;

namespace Brirezo.Views.Territory
{
	public class ExpanderStrong : Action<AtelierBuildingView>
	{
		public GameObject ListItem;
		public GameObject BoxItems;
		public Brirezo.Components.UI.ScrollRect scrollRect;
		public ItemSortButton itemSortButton;
		public Button currentExpanderButton;
		public Button changeExpanderButton;
		public Button changeRuneButton;
		public Button removeRuneButton;
		public Button confirmButton;
		public ExpanderDetailPanel selectExpanderStatus;
		public ExpanderDetailPanel currentExpanderStatus;
		public RuneBoxList selectRuneList;
		public RuneDetailPanel selectRuneStatus;
		public RuneDetailPanel removeRuneStatus;
		public RuneAddIcon runeAddIcon;
		public ImageSelector selectRunesBg;
		public GameObject selectRunes;
		public GameObject currentExpanderActive;
		public Text totalMinCostText;
		public Text totalMaxCostText;
		public Text caution;
		public GameObject confirmPopup;
		public GameObject kinkin;
		public Text kinkinText;

		/// <summary>
		/// Holds the sort and filter state for each mode, keyed by the same strings as
		/// m_EquipmentType; a mode string missing here makes the indexer throw. A jobId of 0 means
		/// no filter, and sortType must be a key of the matching SORT_FUNCTIONS table.
		/// OnSortFilterChanged edits these entries in place.
		/// </summary>
		readonly Dictionary<string, JobSortTypePair> _sortFilterSettings =
			new Dictionary<string, JobSortTypePair> {
				{ "expander", new JobSortTypePair(jobId: 0, sortType: "new") },
				{ "rune", new JobSortTypePair(jobId: 0, sortType: "new") },
			};

		/// <summary>
		/// Holds the comparison table for each mode; the inner key is the sortType held in
		/// _sortFilterSettings, so both dictionaries must use the same mode keys.
		/// </summary>
		static readonly Dictionary<string, Dictionary<string, System.Comparison<JsonDictionary>>> SORT_FUNCTIONS =
			new Dictionary<string, Dictionary<string, System.Comparison<JsonDictionary>>> {
				{ "expander", ExpanderSorts.compareFunctions },
				{ "rune" , RuneSorts.compareFunctions },
			};

		/// <summary>
		/// Holds the expanders that still have free cost (used_cost below capacity), as filtered in
		/// LoadExpanders.
		/// </summary>
		private List<JsonDictionary> m_expanders = new List<JsonDictionary>();
		private List<JsonDictionary> m_runes = new List<JsonDictionary>();
		/// <summary>
		/// Holds the runes placed in the slots of the current expander; UpdateListItems removes
		/// them from the rune list so none can be picked twice.
		/// </summary>
		private List<JsonDictionary> m_selectedRunes = new List<JsonDictionary>();

		/// <summary>
		/// m_selectedExpander is the row highlighted in the list, and m_currentExpander is the one
		/// committed by the change button; the rune step works only on the committed one.
		/// </summary>
		private JsonDictionary m_selectedExpander;
		private JsonDictionary m_currentExpander;
		private JsonDictionary m_selectedRune;
		/// <summary>
		/// Holds the slot rune picked on the expander, which the change button replaces and the
		/// remove button deletes.
		/// </summary>
		private JsonDictionary m_removeRune;
		private RuneAddIcon m_runeAddIcon;

		/// <summary>
		/// Holds the expander's base capacity plus the value of every capacity param on the slot
		/// runes; UpdateExtendCapacity recomputes it.
		/// </summary>
		private int m_capacity;
		private bool m_isExtendCapacity;
		private bool m_selectExtendCapacity;
		private bool m_canMultiply;
		private bool m_selectMultiply;
		private bool m_canStrong;
		private bool m_isCostOver;

		private string m_EquipmentType = "expander";

		private List<ListItem> _listItems = new List<ListItem>();
		/// <summary>
		/// Holds the last unfiltered source list, so UpdateListItems() with no argument can sort
		/// and filter again without a new load.
		/// </summary>
		private List<JsonDictionary> _items = new List<JsonDictionary>();

		/// <summary>
		/// True while the empty add slot is the change target rather than an existing slot rune;
		/// only one of the two can be active at a time.
		/// </summary>
		private bool m_isAddIconActive = false;
		
		/// <summary>
		/// ChangeScene1 must run before Load, so that the loaded data is listed and sorted as
		/// expanders.
		/// </summary>
		public void Initialize()
		{
			ChangeScene1();
			SetButton();
			StartCoroutine(Load());
		}

		private IEnumerator Load()
		{
			Container.Get<ModalService>().OpenLoading();
			yield return StartCoroutine(LoadExpanders());
			yield return StartCoroutine(LoadRunes());
			Container.Get<ModalService>().CloseLoading();
		}

		private IEnumerator LoadExpanders()
		{
			engine.rpc.Call(
				Commands.EquipmentExpanderBox.GetExpandersAll(),
				(r) => {
					JsonCollection expanders = (JsonCollection)r;
					List<JsonDictionary> expanderList = new List<JsonDictionary>();
					if(expanders != null){
						expanderList = expanders.Select(a => (JsonDictionary)a).ToList();
					}
					// Keeps an expander only while it has room left; for example used_cost 3 with
					// capacity 5 is kept, and 5 with capacity 5 is dropped.
					m_expanders = expanderList.Where(i => int.Parse(i["used_cost"]) < int.Parse(i["capacity"])).ToList();
					UpdateListItems(m_expanders);
				});
			yield break;
		}

		private IEnumerator LoadRunes()
		{
			engine.rpc.Call(
				Commands.EquipmentExpanderBox.GetRunesAll(),
				(r) => {
					JsonCollection runes = (JsonCollection)r;
					List<JsonDictionary> runeList = new List<JsonDictionary>();
					if(runes != null){
						runeList = runes.Select(a => (JsonDictionary)a).ToList();
					}
					// The runes are only stored here; they appear in the list once
					// OnClickChangeExpanderButton passes m_runes to UpdateListItems.
					m_runes = runeList;
				});
			yield break;
		}

		void UpdateListItems(JsonCollection newItems)
		{
			UpdateListItems(newItems.Select(a => (JsonDictionary)a).ToList());
		}

		/// <summary>
		/// Filters and sorts _items for the current mode, then rebuilds the rows. Passing null
		/// keeps the previous source, which is how sort changes and rune edits refresh the list.
		/// </summary>
		void UpdateListItems(List<JsonDictionary> newItems = null)
		{
			if(newItems != null) {
				_items = newItems;
			}

			List<JsonDictionary> items = new List<JsonDictionary>();
			switch (m_EquipmentType) {
				case "expander":
					items = SortExpanders(_items);
					itemSortButton.sortType = "expander";
					itemSortButton.jobId = _sortFilterSettings[m_EquipmentType].jobId;
					// Hides the expander already committed, so it cannot be chosen again while it
					// is current.
					if(m_currentExpander != null) items.Remove(m_currentExpander);
					break;
				case "rune":
					items = SortRunes(_items);
					itemSortButton.sortType = "rune";
					itemSortButton.jobId = _sortFilterSettings[m_EquipmentType].jobId;
					if(m_selectedRunes != null && m_selectedRunes.Count > 0){
						foreach(var i in m_selectedRunes){
							items.Remove(i);
						}
					}
					// Once the expander is extended, or a slot rune already adds capacity, runes
					// with a capacity param are hidden so a second one cannot be picked.
					if(m_isExtendCapacity || m_selectExtendCapacity){
						items = items.Where(a => {
							var b = a["params"].collection;
							return b.Where(i => {
								return i["param_type_name"].ToString() == "capacity";
							}).ToList().Count == 0;
						}).ToList();
					}

					// Runes with a multiply param are listed only while CheckCanMultiply allows
					// multiply.
					if(!m_canMultiply){
						items = items.Where(a => {
							var b = a["params"].collection;
							return b.Where(i => {
								return i["param_type_name"].ToString() == "multiply";
							}).ToList().Count == 0;
						}).ToList();
					}
					break;
				default:
					items = _items;
					break;
			}

			SetListItems(items);
		}


		/// <summary>
		/// Filters with jobId 301 (used_cost above 0) or 302 (used_cost exactly 0), keeps every
		/// item for any other jobId, and then sorts a new list, so the caller's list is left
		/// unchanged.
		/// </summary>
		private List<JsonDictionary> SortExpanders(List<JsonDictionary> items)
		{
			var setting = _sortFilterSettings[m_EquipmentType];

			var sorted = new List<JsonDictionary>();
			switch (setting.jobId) {
				// 使用中
				case 301:
					sorted = items
						.Where(a => (int)a["used_cost"] > 0)
						.ToList();
					break;
				// 未使用
				case 302:
					sorted = items
						.Where(a => (int)a["used_cost"] == 0)
						.ToList();
					break;
				default:
					sorted = items.ToList();
					break;
			}

			sorted.Sort(SORT_FUNCTIONS[m_EquipmentType][setting.sortType]);
			return sorted;
		}
		private List<JsonDictionary> SortRunes(List<JsonDictionary> items)
		{
			var setting = _sortFilterSettings[m_EquipmentType];
			// A jobId of 0 or less keeps every rune; otherwise a rune is kept only if its tags
			// contain the jobId, so with jobId 5 a rune tagged [3, 5] stays and one tagged [3] is
			// dropped.
			var tmp = setting.jobId <= 0
				? items.ToList()
				: items.Where(a => {
					return a["tags"].collection
					.Where(i => (int)i == setting.jobId)
					.ToList().Count > 0;
				})
				.ToList();
			tmp.Sort(SORT_FUNCTIONS[m_EquipmentType][setting.sortType]);

			return tmp;
		}

		/// <summary>
		/// Destroys every existing row before building new ones, and hides the expander detail
		/// because the previous pick may no longer be in the list. Rows subscribe to OnSelect only
		/// after all of them exist.
		/// </summary>
		void SetListItems(List<JsonDictionary> items)
		{
			StopCoroutine("ItemAdd");
			scrollRect.ResetPosition();
			selectExpanderStatus.gameObject.SetActive(false);

			_listItems.ForEach(a => {
				Object.Destroy(a.gameObject);
			});
			_listItems.Clear();

			foreach (var item in items) {
				ListItem obj = CreateListItem(item);
				_listItems.Add(obj);
			}

			_listItems.ForEach(a => {
				a.SelectEvent += OnSelect;
			});
		}

		/// <summary>
		/// Clears the highlight on every row whenever any row raises its select event.
		/// </summary>
		private void OnSelect(JsonDictionary item)
		{
			foreach(ListItem listItem in _listItems){
				listItem.Unselect();
			}
		}

		ListItem CreateListItem(JsonDictionary item)
		{
			var obj = Object.Instantiate(ListItem);
			var listItem = obj.GetComponent<ListItem>();
			listItem.SetItem(item);

			listItem.SelectedEvent += SelectChangeListIcon;
			listItem.UnselectedEvent += UnSelectChangeListIcon;
			// Uses worldPositionStays false so each row keeps its prefab layout inside BoxItems.
			obj.transform.SetParent(BoxItems.transform, false);
			return listItem;
		}

		/// <summary>
		/// Sends a row pick to the expander or rune handler according to the current mode; any
		/// other mode ignores it.
		/// </summary>
		private void SelectChangeListIcon(JsonDictionary item)
		{
			switch(m_EquipmentType){
				case "expander":
					SelectExpander(item);
					break;
				case "rune":
					SelectRune(item);
					break;
			}
		}

		private void UnSelectChangeListIcon(JsonDictionary item)
		{
			// Treats a deselect as picking null, which hides the detail panel and, on the expander
			// step, disables the change button.
			SelectChangeListIcon(null);
		}

		private void SelectExpander(JsonDictionary item)
		{
			changeExpanderButton.interactable = item != null;
			selectExpanderStatus.gameObject.SetActive(item != null);
			selectExpanderStatus.SetItem(item);
			m_selectedExpander = item;
		}
		//セットを変更(輝章->増強石)
		private void SelectRune(JsonDictionary item)
		{
			selectRuneStatus.gameObject.SetActive(item != null);
			selectRuneStatus.SetItem(item);
			m_selectedRune = item;
			UpdateRuneButton();
		}

		/// <summary>
		/// Subscribes every handler once; calling this again would add a second subscription to
		/// each button.
		/// </summary>
		void SetButton()
		{
			selectRuneList.ClickIconEvent += OnClickSelectRuneListIcon;

			itemSortButton.onClick.AddListener(() => {
				OnClickSort();
			});

			currentExpanderButton.OnClickAsObservable().Subscribe(_ => {
				OnClickCurrentExpander();
			});

			changeExpanderButton.OnClickAsObservable().Subscribe(_ => {
				OnClickChangeExpanderButton();
			});

			changeRuneButton.OnClickAsObservable().Subscribe(_ => {
				OnClickChangeRuneButton();
			});

			removeRuneButton.OnClickAsObservable().Subscribe(_ => {
				OnClickRemoveRuneButton();
			});

			confirmButton.OnClickAsObservable().Subscribe(_ => {
				OnClickConfirmButton();
			});
		}

		/// <summary>
		/// Opens the sort popup that matches the mode with its current settings; any other mode
		/// opens nothing and returns null.
		/// </summary>
		IProgress OnClickSort()
		{
			var pair = _sortFilterSettings[m_EquipmentType];

			var args = new ItemSortFilterAction.Args(pair.jobId, pair.sortType, pair.equipType);
			switch(m_EquipmentType){
				case "expander":
					return dispatcher.AddPopupAction<ItemExpanderSortFilterAction>(args, OnSortFilterPopup);
				case "rune":
					return dispatcher.AddPopupAction<ItemRuneSortFilterAction>(args, OnSortFilterPopup);
			}
			return null;
		}

		void OnSortFilterPopup(Brirezo.Core.Action action)
		{
			(action as ItemSortFilterAction).ChangedEvent += OnSortFilterChanged;
		}

		/// <summary>
		/// Writes the popup's choice into the current mode's entry, then rebuilds the list. Both
		/// detail panels and change buttons are reset because the earlier pick may now be filtered
		/// out.
		/// </summary>
		void OnSortFilterChanged(int jobId, string sortType, string equipType = null)
		{
			_sortFilterSettings[m_EquipmentType].jobId = jobId;
			_sortFilterSettings[m_EquipmentType].sortType = sortType;
			_sortFilterSettings[m_EquipmentType].equipType = equipType;

			Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE, true);

			UpdateListItems();
			selectExpanderStatus.gameObject.SetActive(false);
			selectRuneStatus.gameObject.SetActive(false);
			changeExpanderButton.interactable = false;
			changeRuneButton.interactable = false;
		}


		void OnClickExpanderListIcon(JsonDictionary item)
		{
			if(item == m_selectedExpander) {
				selectExpanderStatus.gameObject.SetActive(false);
				changeExpanderButton.interactable = false;
			}

			m_selectedExpander = item;

			if(m_selectedExpander != null) {
				selectExpanderStatus.gameObject.SetActive(true);
				selectExpanderStatus.SetItem(item);
				changeExpanderButton.interactable = true;
			}
			UpdateRuneButton();
		}

		/// <summary>
		/// Picking a slot rune turns the add slot off, so m_removeRune becomes the only change
		/// target, and shows that rune's detail.
		/// </summary>
		void OnClickSelectRuneListIcon(RuneBoxIcon icon)
		{
			if(m_isAddIconActive){
				m_runeAddIcon.UnSelect();
				m_isAddIconActive = false;
			}

			if(icon.runeInfo == m_removeRune) {
				selectRuneList.UnSelect(icon);
				removeRuneStatus.gameObject.SetActive(false);
			}

			m_removeRune = icon.runeInfo;

			if(m_removeRune != null) {
				selectRuneList.Select(icon);
				removeRuneStatus.gameObject.SetActive(true);
				removeRuneStatus.SetItem(icon.runeInfo);
			}
			UpdateRuneButton();
		}

		/// <summary>
		/// Returns to the expander step and relists the stored expanders.
		/// </summary>
		void OnClickCurrentExpander()
		{
			ChangeScene1();
			UpdateListItems(m_expanders);
		}

		/// <summary>
		/// Commits the highlighted expander and switches to the rune step. Capacity and flags are
		/// read first, and CheckCanMultiply runs before the list is built because UpdateListItems
		/// filters runes by m_canMultiply.
		/// </summary>
		void OnClickChangeExpanderButton()
		{
			if(m_selectedExpander == null) return;
			//セット変更前にセットした輝章を格納
			m_currentExpander = m_selectedExpander;

			changeExpanderButton.interactable = false;
			//セット変更
			currentExpanderActive.gameObject.SetActive(false);
			currentExpanderStatus.gameObject.SetActive(true);
			currentExpanderStatus.SetItem(m_currentExpander);
			m_removeRune = null;
			m_capacity = m_currentExpander["capacity"];
			m_isExtendCapacity = m_currentExpander["is_extended"];

			CheckCanMultiply();
			ChangeScene2();
			SetSelectRunes();
			UpdateListItems(m_runes);
			UpdateExtendCapacity();
			UpdateRuneCost();
			UpdateConfirmButton();
		}

		/// <summary>
		/// Sums fifteen stat fields of the current expander and allows multiply when the sum is
		/// above 0; for example attack 4 with the others missing or 0 gives 4, so multiply is
		/// allowed. Only when the sum is 0 are the slot runes checked: a rune tagged 201 allows
		/// multiply, and a rune with a multiply param sets m_selectMultiply.
		/// </summary>
		void CheckCanMultiply()
		{
			var num = 0;
			m_selectMultiply = false;
			var ids = new string[]{
				"attack","defence","mattack","mdefence","accuracy","evasion",
				"critical","max_hp","str","inte","vit","dex","agi","pie","luk"
			};
			foreach(var id in ids){
				num += !m_currentExpander.ContainsKey(id)? 0 : int.Parse(m_currentExpander[id]);
			}
			m_canMultiply = num > 0;

			var runes = selectRuneList.GetComponentsInChildren<RuneBoxIcon>();
			if(!m_canMultiply && runes.Count() > 0){
				m_canMultiply = runes.Where(rune => {
					return rune.runeInfo["tags"].collection
						.Where(i => (int)i == 201).ToList().Count > 0;
				}).ToList().Count > 0;
				m_selectMultiply = runes.Where(rune => {
					var paramRunes = rune.runeInfo["params"].collection;
					return paramRunes.Where(a => (string)a["param_type_name"] == "multiply").ToList().Count > 0;
				}).ToList().Count > 0;
			}
		}


		//現在のセット(輝章->増強石)
		public void SetSelectRunes()
		{
			m_runeAddIcon = null;
			m_isAddIconActive = false;
			m_removeRune = null;

			int length = m_selectedRunes == null ? 0 : m_selectedRunes.Count;
			selectRuneList.Initialize(new JsonCollection(m_selectedRunes));

			bool b = true;
			for (int i = 0; i < 6; i++) {
				if (length <= i) {
					var add = Object.Instantiate(runeAddIcon);
					var component = add.GetComponent<RuneAddIcon>();
					component.Initialize(b);

					if(b){
						m_runeAddIcon = component;
						m_runeAddIcon.Select();
						m_runeAddIcon.addButton.OnClickAsObservable().Subscribe(_ => {
							OnClickRuneAddIcon();
						});
						m_isAddIconActive = true;
					}
					component.transform.SetParent(selectRuneList.placeHolder.transform, false);
					b = false;
				}
			}
			UpdateRuneButton();
		}

		/// <summary>
		/// Totals the min and max costs of the slot runes against the free room (m_capacity minus
		/// used_cost). With capacity 10, used 4 and runes costing 2–4 and 3–4, the room is 6, the
		/// min total 5 stays white and the max total 8 turns red, and strengthening is still
		/// allowed because only the min total decides m_isCostOver.
		/// </summary>
		void UpdateRuneCost()
		{
			int minTotalCost = 0;

			int maxTotalCost = 0;

			var remainingCost = m_capacity - m_currentExpander["used_cost"];
			var icons = selectRuneList.GetComponentsInChildren<RuneBoxIcon>();
			foreach (var i in icons) {
				minTotalCost += i.runeInfo["min_cost"];
				maxTotalCost += i.runeInfo["max_cost"];
			}
			m_isCostOver = minTotalCost > remainingCost;
			totalMinCostText.text = minTotalCost.ToString();
			totalMaxCostText.text = maxTotalCost.ToString();
			totalMinCostText.color = minTotalCost > remainingCost ? Color.red : Color.white;
			totalMaxCostText.color = maxTotalCost > remainingCost ? Color.red : Color.white;

			// Strengthening needs all three rules: the min total fits, no capacity rune on an
			// already extended expander, and multiply either allowed or not selected.
			m_canStrong = !m_isCostOver && !(m_selectExtendCapacity && m_currentExpander["is_extended"]) &&(m_canMultiply || !m_selectMultiply);
		}
		//増強石選択窓の設定
		void OnClickRuneAddIcon()
		{
			if(selectRuneList.selectedIcon) {
				selectRuneList.UnSelect(selectRuneList.selectedIcon);
				m_removeRune = null;
				removeRuneStatus.gameObject.SetActive(false);
			}

			if(m_isAddIconActive) {
				m_runeAddIcon.UnSelect();
				m_isAddIconActive = false;
			} else {
				m_runeAddIcon.Select();
				m_isAddIconActive = true;
			}
			UpdateRuneButton();
		}

		//増強石の変更ボタン
		void OnClickChangeRuneButton()
		{
			if(m_selectedRune == null || (!m_isAddIconActive && m_removeRune == null)) {
				return;
			}

			if(m_removeRune != null) {
				m_selectedRunes = m_selectedRunes.Where(i => i["rune_seq_id"] != m_removeRune["rune_seq_id"]).ToList();
			}

			m_selectedRunes.Add(m_selectedRune);

			UpdateRunes();
		}

		//現在の増強石削除ボタン
		void OnClickRemoveRuneButton()
		{
			if(m_removeRune == null) {
				return;
			}
			m_selectedRunes = m_selectedRunes.Where(i => i["rune_seq_id"] != m_removeRune["rune_seq_id"]).ToList();

			UpdateRunes();
		}

		/// <summary>
		/// Clears both picks because SetSelectRunes rebuilds the slot icons, then recomputes in
		/// order: multiply flags, capacity, costs, list and confirm state.
		/// </summary>
		void UpdateRunes()
		{
			m_selectedRune = null;
			m_removeRune = null;
			selectRuneStatus.gameObject.SetActive(false);
			removeRuneStatus.gameObject.SetActive(false);
			SetSelectRunes();
			CheckCanMultiply();
			UpdateExtendCapacity();
			UpdateRuneCost();
			UpdateListItems();
			UpdateConfirmButton();
		}

		/// <summary>
		/// Resets capacity to the expander's base, then adds each capacity param by reading back
		/// the shown text, so base 10 and a +5 rune show 15 in green.
		/// </summary>
		void UpdateExtendCapacity()
		{
			m_selectExtendCapacity = false;
			m_capacity = int.Parse(m_currentExpander["capacity"]);
			currentExpanderStatus.capacity.text = m_capacity.ToString();
			currentExpanderStatus.capacity.color = Color.white;
			foreach(var rune in m_selectedRunes){
				var paramRunes = rune["params"].collection;
				paramRunes.ForEach(i => {
					if(i["param_type_name"].ToString() == "capacity"){
						m_selectExtendCapacity = true;
						m_capacity = int.Parse(currentExpanderStatus.capacity.text.ToString())
						+ int.Parse(i["value"].ToString());
						currentExpanderStatus.capacity.text = m_capacity.ToString();
						currentExpanderStatus.capacity.color = Color.green;
					}
				});
			}
		}

		/// <summary>
		/// Shows kinkin while no slot is filled and the confirm popup otherwise. The caution text
		/// takes the first rule that fails, in the same order as the checks in m_canStrong.
		/// </summary>
		void UpdateConfirmButton()
		{
			kinkin.gameObject.SetActive(m_selectedRunes == null || m_selectedRunes.Count == 0);
			confirmPopup.gameObject.SetActive(m_selectedRunes != null && m_selectedRunes.Count > 0);
			confirmButton.interactable = m_canStrong;
			selectRunesBg.selectedKey = m_canStrong.ToString();

			if(m_canStrong){
				caution.text = "強化の際、強化石は消費されます。";
			} else if(m_isCostOver){
				caution.text = "コスト最小値の合計が輝章のコスト上限　\nを超えました。強化石を減らして下さい。";
			} else if(m_selectExtendCapacity && m_currentExpander["is_extended"]){
				caution.text = "輝章のコスト容量拡張は一度のみ\n可能です。　　　　　　　　　　";
			} else if(!m_canMultiply && m_selectMultiply){
				caution.text = "現在のセットでは「黒光の増強石」の　\n効果が得られないため強化できません。";
			}
		}

		/// <summary>
		/// Change needs a picked list rune and a target, either the add slot or a slot rune; remove
		/// needs only a slot rune.
		/// </summary>
		void UpdateRuneButton()
		{
			if((m_isAddIconActive || m_removeRune != null) && m_selectedRune != null){
				changeRuneButton.interactable = true;
			} else {
				changeRuneButton.interactable = false;
			}

			removeRuneButton.interactable = m_removeRune != null;
		}


		//輝章,輝章情報の有効無効化
		//増強石,増強石情報の有効無効化
		void ChangeScene1()
		{
			// Resets to the expander step and hides every rune panel, but leaves m_selectedRunes
			// and m_currentExpander as they are.
			m_EquipmentType = "expander";

			currentExpanderActive.SetActive(true);
			changeExpanderButton.interactable = false;
			selectExpanderStatus.gameObject.SetActive(false);
			selectRunes.gameObject.SetActive(false);

			selectExpanderStatus.gameObject.SetActive(false);
			selectRuneStatus.gameObject.SetActive(false);
			removeRuneStatus.gameObject.SetActive(false);
			confirmPopup.gameObject.SetActive(false);
			kinkin.gameObject.SetActive(true);
			kinkinText.text = "まず、強化したい輝章を選択するぞ。";
		}


		//選んだセット(増強石)の設定
		void ChangeScene2()
		{
			// Switches the shared list and its handlers to runes.
			m_EquipmentType = "rune";
			selectExpanderStatus.gameObject.SetActive(false);
			selectRunes.gameObject.SetActive(true);
			kinkinText.text = "次に、使いたい強化石を選択だ。";
		}

		//確定ボタン
		void OnClickConfirmButton()
		{
			// Sends the current expander and slot runes to the confirm popup. On success it clears
			// local state and reloads, and ChangeScene1 runs first so the reload lists expanders.
			ExpanderStrongConfirmAction.Args args = new ExpanderStrongConfirmAction.Args(
				m_currentExpander,
				m_selectedRunes
			);

			dispatcher.AddPopupAction<ExpanderStrongConfirmAction>(args,
			null, (r) => {
				ExpanderStrongConfirmAction.Result result = r as ExpanderStrongConfirmAction.Result;
				if(result.success) {
					m_selectedRunes.Clear();
					m_currentExpander.Clear();
					currentExpanderStatus.SetItem(null);
					m_selectExtendCapacity = false;
					m_selectMultiply = false;
					ChangeScene1();
					StartCoroutine(Load());
				}
			});
		}

		/// <summary>
		/// Must be a class, not a struct, so that the edits made through the dictionary indexer in
		/// OnSortFilterChanged stay stored.
		/// </summary>
		private class JobSortTypePair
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
