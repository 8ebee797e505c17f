/*
 * Runs an item box screen with tabs for four equipment parts, materials, supplies, expanders and
 * runes. Choosing a tab fetches that tab's list over RPC and stores it in _items. The list is then
 * filtered and sorted with the tab's entry in _sortFilterSettings and rebuilt as ListItem rows in
 * _listItems, while _selectedItems records the picks in the order they were made. Sell, lock, use
 * and rename requests go through popups and RPCs, then patch the local data and rows and broadcast
 * a global event. The m_clicked flag ignores further tab, sell, lock, use and sort requests for
 * half a second after one is accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Brirezo.Core;
using Brirezo.Services;
using Or;
using MimeTia;
using Or.DI;
using Or.Serialization;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Views.Item;
using UniRx;
using Brirezo.Types;

namespace Brirezo.Views
{
	public class ItemAction : Brirezo.Core.Action<ItemView>
	{
		/// <summary>
		/// Holds the filter and sort state of one tab. jobId means something different on each tab:
		/// a job filter on equipment, 301 or 302 on expanders, a tag value on runes, and -1 on
		/// consumables. sortType is the key into SORT_FUNCTIONS, and equipType is "equiped",
		/// "still" or null.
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
		
		/// <summary>
		/// Arguments for opening the screen. type is the first tab to load, tag_name is the
		/// starting supply filter tag, and extra_select is passed to ItemButtonInit as false when
		/// set and disables the sort button for plain item lists.
		/// </summary>
		public class Args : Brirezo.Core.ActionArgs
		{
			public bool extra_select;
			public string type = string.Empty;
			public string tag_name = string.Empty;
			
			public Args(string _type, string _tag_name = "", bool _extra_select = false)
			{
				type = _type;
				tag_name = _tag_name;
				extra_select = _extra_select;
			}
		}
		
		/// <summary>
		/// The outer key is the tab key and the inner key is a sortType. Both lookups use the
		/// indexer, so a tab or sortType missing here throws KeyNotFoundException while a list is
		/// being sorted. All four equipment tabs share one comparison table.
		/// </summary>
		private static readonly Dictionary<string, Dictionary<string, Comparison<JsonDictionary>>> SORT_FUNCTIONS = new Dictionary<string, Dictionary<string, Comparison<JsonDictionary>>>()
		{
			{ "weapon", EquipmentSorts.compareFunctions },
			{ "armor", EquipmentSorts.compareFunctions },
			{ "accessory", EquipmentSorts.compareFunctions },
			{ "hengen", EquipmentSorts.compareFunctions },
			{ "material", ItemSorts.compareFunctions },
			{ "supply", ItemSorts.compareFunctions },
			{ "expander", ExpanderSorts.compareFunctions },
			{ "rune", RuneSorts.compareFunctions }
		};
		
		/// <summary>
		/// Holds the rows in the order they are displayed after filtering and sorting.
		/// </summary>
		private List<ListItem> _listItems = new List<ListItem>();
		/// <summary>
		/// Raw data of the last tab loaded. A sort-filter change rebuilds from this list without a
		/// new RPC.
		/// </summary>
		private List<JsonDictionary> _items = new List<JsonDictionary>();
		/// <summary>
		/// Order of selection, so the last element is the most recent pick. The lock handlers use
		/// the last element and _selectedItem uses the first.
		/// </summary>
		private List<JsonDictionary> _selectedItems = new List<JsonDictionary>();
		
		/// <summary>
		/// Equipment tabs start with jobId 0, which means no job filter because the filter only
		/// applies when jobId &gt; 0. They also start with "still", so only unequipped items are
		/// shown. The settings persist across tab switches for the life of this action.
		/// </summary>
		private Dictionary<string, JobSortTypePair> _sortFilterSettings = new Dictionary<string, JobSortTypePair>()
		{
			{ "weapon", new JobSortTypePair(0, "new", "still") },
			{ "armor", new JobSortTypePair(0, "new", "still") },
			{ "accessory", new JobSortTypePair(0, "new", "still") },
			{ "hengen", new JobSortTypePair(0, "new", "still") },
			{ "material", new JobSortTypePair(-1, "new", null) },	// 注意：消耗品はjobIdは-1固定。
			{ "supply", new JobSortTypePair(-1, "new", null) },
			{ "expander", new JobSortTypePair(0, "new", null) },
			{ "rune", new JobSortTypePair(0, "new", null) },

		};
		
		/// <summary>
		/// Debounce flag set by ButtonClickTimer.
		/// </summary>
		private bool m_clicked;
		
		/// <summary>
		/// First throws InvalidOperationException when no row is selected.
		/// </summary>
		private ListItem _selectedListItem
		{
			get { return _listItems.First(a => a.selected); }
		}
		
		/// <summary>
		/// The earliest selected entry. Throws ArgumentOutOfRangeException when nothing is
		/// selected.
		/// </summary>
		private JsonDictionary _selectedItem
		{
			get { return _selectedItems[0]; }
		}
		
		private Args m_args;
		private string m_selected_suplly_tag_name = "all";
		/// <summary>
		/// Resolved from the container on every access.
		/// </summary>
		private ModalService modal { get { return Container.Get<ModalService>(); } }
		
		/// <summary>
		/// When args name a tab, the selector is initialised with it and that tab is loaded at
		/// once. Otherwise no tab is loaded and the sort button stays disabled until the user picks
		/// one. When m_args is null, first_select_type stays empty, so m_args.extra_select is never
		/// read on a null reference.
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			string first_select_type = string.Empty;
			// A direct cast: args of another type throw InvalidCastException, and null passes
			// through.
			m_args = (Args)eventData.args;
			if (m_args != null)
			{
				first_select_type = m_args.type;
				// Stored so that OnLoadSupplies and the supply filter popup start from this tag.
				m_selected_suplly_tag_name = m_args.tag_name;
			}
			
			SetListener();
			
			if (!string.IsNullOrEmpty(first_select_type))
			{
				// 最初に開くタブを指定してあっ時
				if (m_args.extra_select)
				{
					// 合成アイテムのみの場合は、
					view.selector.ItemButtonInit(false, first_select_type);
				}
				else
				{
					view.selector.ItemButtonInit(true, first_select_type);
				}
				view.itemSortButton.interactable = false;
				OnViewChanged(first_select_type, m_selected_suplly_tag_name);
			}
			else
			{
				view.selector.ItemButtonInit(true, string.Empty);
				// ソートフィルター系は非表示。
				view.itemSortButton.interactable = false;
			}
			
			yield break;
		}
		
		/// <summary>
		/// Each subscription adds a handler, so this must run only once per action, or every click
		/// would be handled more than once.
		/// </summary>
		private void SetListener()
		{
			// taber
			view.selector.ChangedEvent += type => OnViewChanged(type);
			
			// detail panel
			view.equipmentDetailPanel.SellEvent += OnEquipmentsSell;
			view.equipmentDetailPanel.LockEvent += OnEquipmentLock;
			view.materialDetailPanel.SellEvent += OnMaterialsSell;
			view.supplyDetailPanel.UseEvent += OnUse;
			view.expanderDetailPanel.SellEvent += OnExpandersSell;
			view.runeDetailPanel.SellEvent += OnRunesSell;
			
			// buttons
			view.itemSortButton.onClick.AddListener(() => OnClickSort());
			view.closeButton.onClick.AddListener(RemoveSelf);
		}
		
		/// <summary>
		/// Ignored while the debounce is active. Equipment tabs map to parts 0 to 3, and any other
		/// key throws UnityException. The debounce starts before the RPC, so repeated tab taps
		/// cannot queue several loads.
		/// </summary>
		private void OnViewChanged(string type, string _supply_tag = "")
		{
			if (m_clicked)
			{
				return;
			}
			
			view.NoItemCaption.SetActive(false);
			setIsButtonClick();
			
			// The OnLoad* handlers read view.selector.selectedKey rather than this argument to
			// find the tab's settings.
			view.selector.SetSelectedToButton(type);
			switch (type)
			{
				case "weapon"   : LoadEquipments(0);   break;
				case "armor"    : LoadEquipments(1);   break;
				case "accessory": LoadEquipments(2);   break;
				case "hengen"   : LoadEquipments(3);   break;
				case "material" : LoadMaterials();     break;
				case "supply"   : LoadSupplies();      break;
				case "expander" : LoadExpanders();     break;
				case "rune"		: LoadRunes();		   break;
				default         : throw new UnityException("Unknown type:" + type);
			}
		}
		
		/// <summary>
		/// The loading modal opened here is closed in OnLoadEquipments when the response arrives.
		/// </summary>
		private void LoadEquipments(int part)
		{
			modal.OpenLoading();
			engine.rpc.Call(EquipmentBox.GetEquipmentsAtPart(part, true, true), result =>
			{
				OnLoadEquipments(part, (JsonCollection)result);
			});
		}
		
		/// <summary>
		/// Copies the tab's stored job and sort into the sort button and clears the supply tag so
		/// it does not carry over from the supply tab, then rebuilds the list from the response.
		/// </summary>
		private void OnLoadEquipments(int part, JsonCollection equipments)
		{
			modal.CloseLoading(false);
			view.detailActivator.Activate("equipment");
			view.itemBoxQuantity.type = view.selector.selectedKey;
			view.itemSortButton.jobId = _sortFilterSettings[view.selector.selectedKey].jobId;
			view.itemSortButton.sortType = _sortFilterSettings[view.selector.selectedKey].sortType;
			view.itemSortButton.supllySortType = string.Empty;
			// 確認演出を経由して装備が揃うのでここで制御。
			// 現在はタブを切り替えるとインターバルが入ってしまうのを制御する為にボタンの無効化を行っている。
			view.itemSortButton.interactable = true;
			UpdateListItems(equipments);
		}
		
		private void LoadMaterials()
		{
			modal.OpenLoading();
			engine.rpc.Call(ItemBox.GetMaterialItemsAll(true), result =>
			{
				OnLoadMaterials((JsonCollection)result);
			});
		}
		
		/// <summary>
		/// Same flow as equipment, but the sort button stays disabled. Material entries have none
		/// of the equipment, expander or rune keys, so UpdateListItems sends them to SortItems with
		/// the tag "all".
		/// </summary>
		private void OnLoadMaterials(JsonCollection items)
		{
			modal.CloseLoading(false);
			view.detailActivator.Activate("material");
			view.itemBoxQuantity.type = view.selector.selectedKey;
			view.itemSortButton.jobId = _sortFilterSettings[view.selector.selectedKey].jobId;
			view.itemSortButton.sortType = _sortFilterSettings[view.selector.selectedKey].sortType;
			view.itemSortButton.supllySortType = string.Empty;
			view.itemSortButton.interactable = false;
			UpdateListItems(items);
		}
		
		private void LoadSupplies()
		{
			modal.OpenLoading();
			engine.rpc.Call(ItemBox.GetSupplyItemsAll(true), result =>
			{
				OnLoadSupplies((JsonCollection)result);
			});
		}
		
		/// <summary>
		/// The stored supply tag both labels the sort button and filters the list. SelectEvent is
		/// wired only on this tab, and only after UpdateListItems, because that call destroys and
		/// recreates every row.
		/// </summary>
		private void OnLoadSupplies(JsonCollection items)
		{
			modal.CloseLoading(false);
			view.detailActivator.Activate("supply");
			view.itemBoxQuantity.type = view.selector.selectedKey;
			view.itemSortButton.jobId = _sortFilterSettings[view.selector.selectedKey].jobId;
			view.itemSortButton.sortType = _sortFilterSettings[view.selector.selectedKey].sortType;
			view.itemSortButton.supllySortType = m_selected_suplly_tag_name;
			view.itemSortButton.interactable = true;
			UpdateListItems(items, m_selected_suplly_tag_name);
			_listItems.ForEach(a => a.SelectEvent += OnSelect);
		}
		
		/// <summary>
		/// Expanders and runes are both fetched from EquipmentExpanderBox.
		/// </summary>
		private void LoadExpanders()
		{
			modal.OpenLoading();
			engine.rpc.Call(EquipmentExpanderBox.GetExpandersAll(true), result =>
			{
				OnLoadExpanders((JsonCollection)result);
			});
		}
		
		private void LoadRunes()
		{
			modal.OpenLoading();
			engine.rpc.Call(EquipmentExpanderBox.GetRunesAll(true), result =>
			{
				OnLoadRunes((JsonCollection)result);
			});
		}
		
		private void OnLoadExpanders(JsonCollection items)
		{
			modal.CloseLoading(false);
			view.detailActivator.Activate("expander");
			view.itemBoxQuantity.type = view.selector.selectedKey;
			view.itemSortButton.jobId = _sortFilterSettings[view.selector.selectedKey].jobId;
			view.itemSortButton.sortType = _sortFilterSettings[view.selector.selectedKey].sortType;
			view.itemSortButton.supllySortType = string.Empty;
			view.itemSortButton.interactable = true;
			
			UpdateListItems(items);
		}
		
		private void OnLoadRunes(JsonCollection items)
		{
			modal.CloseLoading(false);
			view.detailActivator.Activate("rune");
			view.itemBoxQuantity.type = view.selector.selectedKey;
			view.itemSortButton.jobId = _sortFilterSettings[view.selector.selectedKey].jobId;
			view.itemSortButton.sortType = _sortFilterSettings[view.selector.selectedKey].sortType;
			view.itemSortButton.supllySortType = string.Empty;
			view.itemSortButton.interactable = true;

			UpdateListItems(items);
		}
		
		/// <summary>
		/// When any selected item has price 0, the loading modal is closed and an alert popup is
		/// shown first. Confirming it continues to OnEquipmentsSellAlert, and otherwise that step
		/// runs directly.
		/// </summary>
		private void OnEquipmentsSell()
		{
			if (m_clicked)
			{
				return;
			}
			
			setIsButtonClick();
			modal.OpenLoading();
			
			if (_selectedItems.Where(i => (int)i["price"] == 0).ToList().Count > 0)
			{
				modal.CloseLoading(false);
				dispatcher.AddPopupAction<ItemSellAlertAction>(null, _ =>
				{
					dispatcher.GetAction<ItemSellAlertAction>().ConfirmedEvent += OnEquipmentsSellAlert;
				});
				return;
			}
			OnEquipmentsSellAlert();
		}

		/// <summary>
		/// For example, prices 100, 0 and 250 give a price of 350, a count of 3 and a flag of true,
		/// because one of the prices is zero.
		/// </summary>
		private void OnEquipmentsSellAlert()
		{
			var price = _selectedItems.Select(i => (int)i["price"]).Sum();
			var count = _selectedItems.Count;
			bool isIncluded10RSEquip = false;
			if (_selectedItems.Where(i => (int)i["price"] == 0).ToList().Count > 0)
			{
				isIncluded10RSEquip = true;
			}

			modal.CloseLoading(false);
			var a = new ItemSellConfirmAction.Args(price, count, isIncluded10RSEquip);
			dispatcher.AddPopupAction<ItemSellConfirmAction>(a, _ =>
			{
				dispatcher.GetAction<ItemSellConfirmAction>().ConfirmedEvent += OnEquipmentsSellConfirmed;
			});
		}
		
		/// <summary>
		/// Sends every selected equipment_seq_id in a single Sale call.
		/// </summary>
		private void OnEquipmentsSellConfirmed()
		{
			modal.OpenLoading();
			var ids = _selectedItems.Select(a => (int)a["equipment_seq_id"]).ToArray();
			engine.rpc.Call(EquipmentBox.Sale(ids), OnEquipmentSellResult);
		}

		/// <summary>
		/// Runs after the server responds, then removes the sold rows and data locally.
		/// </summary>
		private void OnEquipmentSellResult(JsonObject result)
		{
			RemoveSelectedItems();
			
			dispatcher.BroadcastEvent("OnGlobalEquipmentSold");
			modal.CloseLoading(false);
		}
		
		/// <summary>
		/// Acts only on the most recent selection, the last element of _selectedItems. A "locked"
		/// value of 1 starts an unlock and any other value starts a lock.
		/// </summary>
		private void OnEquipmentLock()
		{
			if (m_clicked)
			{
				return;
			}
			
			setIsButtonClick();
			modal.OpenLoading();
			
			if (_selectedItems[_selectedItems.Count - 1].ContainsKey("locked"))
			{
				if ((int)_selectedItems[_selectedItems.Count - 1]["locked"] == 1)
				{
					StartCoroutine(OnCallEquipmentUnlock());
				}
				else
				{
					StartCoroutine(OnCallEquipmentLock());
				}
			}
		}
		
		/// <summary>
		/// CallWait suspends the coroutine until the response arrives, and only then is the local
		/// "locked" value set to 1. The matching row is found by equipment_seq_id, and the detail
		/// panel is refreshed. The "locked" cast below reads every selected entry without a
		/// ContainsKey check, so each one is expected to carry that key. The sell button stays
		/// disabled while any selected item is locked or equipped (has a non-null card_seq_id).
		/// </summary>
		private IEnumerator OnCallEquipmentLock()
		{
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(EquipmentBox.Lock(new long[]{(long)_selectedItems[_selectedItems.Count - 1]["equipment_seq_id"]}), response);
			
			_selectedItems[_selectedItems.Count - 1]["locked"] = JsonObject.Create("1");
			
			// データの更新 と リストの表示にロックを反映
			_listItems.Where(i => (long)i.getItemJson()["equipment_seq_id"] == (long)_selectedItems[_selectedItems.Count - 1]["equipment_seq_id"]).FirstOrDefault().SetItem(_selectedItems[_selectedItems.Count - 1], true);
			view.equipmentDetailPanel.SetItem(_selectedItems[_selectedItems.Count - 1]);
			
			if (_selectedItems.Where(i => (int)i["locked"] == 1).FirstOrDefault() != null || _selectedItems.Where(i => i.ContainsKey("card_seq_id") && i["card_seq_id"] != null).FirstOrDefault() != null)
			{
				view.equipmentDetailPanel.sellButton.interactable = false;
			}
			else
			{
				view.equipmentDetailPanel.sellButton.interactable = true;
			}
			engine.sound.Se.Play(SystemSoundType.Codes.LOCK, true);
			dispatcher.BroadcastEvent("OnGlobalEquipmentLock");
			modal.CloseLoading(false);
		}
		
		/// <summary>
		/// Mirror of OnCallEquipmentLock: it writes 0 and broadcasts the unlock event.
		/// </summary>
		private IEnumerator OnCallEquipmentUnlock()
		{
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(EquipmentBox.Unlock(new long[]{(long)_selectedItems[_selectedItems.Count - 1]["equipment_seq_id"]}), response);
			
			_selectedItems[_selectedItems.Count - 1]["locked"] = JsonObject.Create("0");
			
			// データの更新 と リストの表示にロックを反映
			_listItems.Where(i => (long)i.getItemJson()["equipment_seq_id"] == (long)_selectedItems[_selectedItems.Count - 1]["equipment_seq_id"]).FirstOrDefault().SetItem(_selectedItems[_selectedItems.Count - 1], true);
			view.equipmentDetailPanel.SetItem(_selectedItems[_selectedItems.Count - 1]);
			
			if (_selectedItems.Where(i => (int)i["locked"] == 1).FirstOrDefault() != null || _selectedItems.Where(i => i.ContainsKey("card_seq_id") && i["card_seq_id"] != null).FirstOrDefault() != null)
			{
				view.equipmentDetailPanel.sellButton.interactable = false;
			}
			else
			{
				view.equipmentDetailPanel.sellButton.interactable = true;
			}
			engine.sound.Se.Play(SystemSoundType.Codes.LOCK, true);
			dispatcher.BroadcastEvent("OnGlobalEquipmentUnlock");
			modal.CloseLoading(false);
		}
		
		/// <summary>
		/// A single selection opens the quantity picker. Several selections are sold whole through
		/// the confirm popup.
		/// </summary>
		private void OnMaterialsSell()
		{
			if (m_clicked)
			{
				return;
			}
			
			setIsButtonClick();
			
			if (_selectedItems.Count == 1)
			{
				OpenSellQuantitySelect();
			}
			else
			{
				OpenSellConfirm();
			}
		}
		
		private void OpenSellQuantitySelect()
		{
			var a = new ItemSellQuantitySelectAction.Args(_selectedItem);
			dispatcher.AddPopupAction<ItemSellQuantitySelectAction>(a, _ =>
			{
				dispatcher.GetAction<ItemSellQuantitySelectAction>().ConfirmedEvent += OnMaterialsSellQuantityConfirmed;
			});
		}
		
		/// <summary>
		/// Sells the chosen quantity of the first selected item. The local quantity is lowered in
		/// SubSelectedItem only after the server answers.
		/// </summary>
		private void OnMaterialsSellQuantityConfirmed(int quantity)
		{
			var ids = new int[] { (int)_selectedItem["item_id"] };
			engine.rpc.Call(ItemBox.Sale(ids, quantity), _ => OnItemQuantitySellResult(quantity)
			);
		}
		
		private void OnItemQuantitySellResult(int quantity)
		{
			SubSelectedItem(quantity);
			
			dispatcher.BroadcastEvent("OnGlobalItemSold");
		}
		
		/// <summary>
		/// The price covers whole stacks: for example, 10×5 plus 20×3 gives 110. No zero-price
		/// alert is shown for materials.
		/// </summary>
		private void OpenSellConfirm()
		{
			var price = _selectedItems.Select(i => (int)i["price"] * (int)i["quantity"]).Sum();
			var count = _selectedItems.Count;

			var a = new ItemSellConfirmAction.Args(price, count, false);
			dispatcher.AddPopupAction<ItemSellConfirmAction>(a, _ =>
			{
				dispatcher.GetAction<ItemSellConfirmAction>().ConfirmedEvent += OnMaterialsSellConfirmed;
			});
		}
		
		/// <summary>
		/// A quantity of 0 is sent with several ids for the whole-stack sale.
		/// </summary>
		private void OnMaterialsSellConfirmed()
		{
			var ids = _selectedItems.Select(a => (int)a["item_id"]).ToArray();
			engine.rpc.Call(ItemBox.Sale(ids, 0), OnItemSellResult);
		}
		
		private void OnItemSellResult(JsonObject result)
		{
			RemoveSelectedItems();
			
			dispatcher.BroadcastEvent("OnGlobalItemSold");
		}
		
		/// <summary>
		/// Removes the rows whose selected flag is set, then the selected data. Except has set
		/// semantics, so it also collapses any duplicate entries left in _items.
		/// </summary>
		private void RemoveSelectedItems()
		{
			var selected = _listItems.Where(a => a.selected).ToList();
			_listItems.RemoveAll(a => a.selected);
			selected.ForEach(a => GameObject.Destroy(a.gameObject));
			_items = _items.Except(_selectedItems).ToList();
			_selectedItems.Clear();
			view.currentDetailPanel.UnsetItem();
		}
		
		/// <summary>
		/// Items with effect_type 6 open the rename popup, whose confirmation performs the Use RPC
		/// with the entered text. All others go through the use confirmation popup.
		/// </summary>
		private void OnUse()
		{
			if (m_clicked)
			{
				return;
			}
			setIsButtonClick();
			
			// 名前を付ける系のアイテムは入力アクション側でUseAPIと通信
			if ((int)_selectedItem["effect_type"] == 6)
			{
				OpenRenameInput(_selectedItem);
				return;
			}

			var a = new ItemUseConfirmAction.Args(_selectedItem);
			dispatcher.AddPopupAction<ItemUseConfirmAction>(a, _ =>
			{
				dispatcher.GetAction<ItemUseConfirmAction>().ConfirmedEvent += OnUseConfirmed;
			});
		}
		
		/// <summary>
		/// A plain use sends an empty text.
		/// </summary>
		private void OnUseConfirmed()
		{
			engine.rpc.Call(ItemBox.Use((int)_selectedItem["item_id"], string.Empty), OnUseResult);
		}

		/// <summary>
		/// The popup is opened without args. Its confirmed text reaches OnRename.
		/// </summary>
		private void OpenRenameInput(JsonDictionary item)
		{
			dispatcher.AddPopupAction<ItemRenameInputAction>(null, _ =>
			{
				dispatcher.GetAction<ItemRenameInputAction>().ConfirmedEvent += OnRename;
			});
		}
		
		private void OnRename(string textId)
		{
			engine.rpc.Call(ItemBox.Use((int)_selectedItem["item_id"], textId), OnRenameResult);
		}
		
		/// <summary>
		/// A rename consumes one item.
		/// </summary>
		private void OnRenameResult(JsonObject result)
		{
			SubSelectedItem(1);
			
			dispatcher.BroadcastEvent("OnGlobalRenameUsed");
		}

		/// <summary>
		/// The daily count runs first, and the item is held in a local, because SubSelectedItem can
		/// remove the entry from _selectedItems. After that, _selectedItem would no longer refer to
		/// it.
		/// </summary>
		private void OnUseResult(JsonObject result)
		{
			// 利用回数減算、ダイアログ内の表示を更新 (ダイアログ内と書きたいところだけど)選択中のアイテムを更新する処理
			ReportDayUseItem();

			var item = _selectedItem;
			// Only usable_type 1 consumes stock.
			if ((int)item["usable_type"] == 1)
			{
				SubSelectedItem(1);
			}

			// ガチャ遷移した場合はここで終了
			if (ItemUsedMoveAction((int)item["effect_type"]))
			{
				return;
			}
			
			dispatcher.BroadcastEvent("OnGlobalItemUsed", (int)item["effect_type"]);
			// For effect types 9 and 501, every row under view.items is told about the use, not
			// only the selected one, and the supply panel is redrawn.
			if ((int)item["effect_type"] == 9 || (int)item["effect_type"] == 501)
			{
				for (int i = 0; i < view.items.transform.childCount; i++)
				{
					view.items.transform.GetChild(i).gameObject.GetComponent<ListItem>().UsedItem(item);
				}
				view.supplyDetailPanel.SetItem(item);
			}
		}

		/// <summary>
		/// Only 101 leaves the screen for gacha selection. Any other value, including the default
		/// 0, returns false.
		/// </summary>
		private bool ItemUsedMoveAction(int _ActionId = 0)
		{
			switch (_ActionId)
			{
				case 101:
					engine.dispatcher.MoveAction<GachaSelectAction>();
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// For example, quantity 5 minus 2 stores 3 and redraws the row and panel, while 2 minus 2
		/// reaches 0 and removes the item.
		/// </summary>
		private void SubSelectedItem(int subQuantity)
		{
			var quantity = (int)_selectedItem["quantity"] - subQuantity;
			if (quantity <= 0)
			{
				RemoveSelectedItem();
			}
			else
			{
				_selectedItem["quantity"] = JsonObject.Create(quantity);
				_selectedListItem.SetItem(_selectedItem, true);
				view.currentDetailPanel.SetItem(_selectedItem);
			}
		}
		
		/// <summary>
		/// Removes the data first. The row lookup below relies on the rows' selected flag, not on
		/// _selectedItems.
		/// </summary>
		private void RemoveSelectedItem()
		{
			_items.Remove(_selectedItem);
			_selectedItems.Remove(_selectedItem);
			view.currentDetailPanel.UnsetItem();
			
			var removeTarget = _selectedListItem;
			_listItems.Remove(removeTarget);
			GameObject.Destroy(removeTarget.gameObject);
		}

		/// <summary>
		/// Applies only when day_max_count &gt; 0. For example, day_use_count 2 becomes 3, and the
		/// row and panel are redrawn.
		/// </summary>
		private void ReportDayUseItem()
		{
			if (_selectedItem.ContainsKey("day_max_count") && (int)_selectedItem["day_max_count"] > 0)
			{
				var day_use_count = (int)_selectedItem["day_use_count"] + 1;
				_selectedItem["day_use_count"] = JsonObject.Create(day_use_count);
				_selectedListItem.SetItem(_selectedItem, true);
				view.currentDetailPanel.SetItem(_selectedItem);
			}
		}

		/// <summary>
		/// Same flow as the equipment sale, but it tests sale_price instead of price.
		/// </summary>
		private void OnExpandersSell()
		{
			if (m_clicked)
			{
				return;
			}
			
			setIsButtonClick();
			modal.OpenLoading();
			
			if (_selectedItems.Where(i => (int)i["sale_price"] == 0).ToList().Count > 0)
			{
				modal.CloseLoading(false);
				dispatcher.AddPopupAction<ItemSellAlertAction>(null, _ =>
				{
					dispatcher.GetAction<ItemSellAlertAction>().ConfirmedEvent += OnExpandersSellAlert;
				});
				return;
			}
			OnExpandersSellAlert();
		}
		
		/// <summary>
		/// Sums sale_price over the selection and flags any zero.
		/// </summary>
		private void OnExpandersSellAlert()
		{
			var price = _selectedItems.Select(i => (int)i["sale_price"]).Sum();
			var count = _selectedItems.Count;
			bool isIncluded10RSEquip = false;
			if (_selectedItems.Where(i => (int)i["sale_price"] == 0).ToList().Count > 0)
			{
				isIncluded10RSEquip = true;
			}

			modal.CloseLoading(false);

			var a = new ItemSellConfirmAction.Args(price, count, isIncluded10RSEquip);
			dispatcher.AddPopupAction<ItemSellConfirmAction>(a, _ =>
			{
				dispatcher.GetAction<ItemSellConfirmAction>().ConfirmedEvent += OnExpandersSellConfirmed;
			});

		}
		
		/// <summary>
		/// Sends every selected expander_seq_id in one call.
		/// </summary>
		private void OnExpandersSellConfirmed()
		{
			modal.OpenLoading();
			var ids = _selectedItems.Select(a => (int)a["expander_seq_id"]).ToArray();
			engine.rpc.Call(EquipmentExpanderBox.SaleExpanders(ids), OnExpanderSellResult);
		}

		private void OnExpanderSellResult(JsonObject result)
		{
			RemoveSelectedItems();

			dispatcher.BroadcastEvent("OnGlobalExpanderSold");
			modal.CloseLoading(false);
		}

		/// <summary>
		/// Same flow as the expander sale, but it ends in SaleRunes with rune_seq_id.
		/// </summary>
		private void OnRunesSell()
		{
			if (m_clicked)
			{
				return;
			}
			
			setIsButtonClick();
			modal.OpenLoading();
			
			if (_selectedItems.Where(i => (int)i["sale_price"] == 0).ToList().Count > 0)
			{
				modal.CloseLoading(false);
				dispatcher.AddPopupAction<ItemSellAlertAction>(null, _ =>
				{
					dispatcher.GetAction<ItemSellAlertAction>().ConfirmedEvent += OnRunesSellAlert;
				});
				return;
			}
			OnRunesSellAlert();
		}
		
		private void OnRunesSellAlert()
		{
			var price = _selectedItems.Select(i => (int)i["sale_price"]).Sum();
			var count = _selectedItems.Count;
			bool isIncluded10RSEquip = false;
			if (_selectedItems.Where(i => (int)i["sale_price"] == 0).ToList().Count > 0)
			{
				isIncluded10RSEquip = true;
			}

			modal.CloseLoading(false);

			var a = new ItemSellConfirmAction.Args(price, count, isIncluded10RSEquip);
			dispatcher.AddPopupAction<ItemSellConfirmAction>(a, _ =>
			{
				dispatcher.GetAction<ItemSellConfirmAction>().ConfirmedEvent += OnRunesSellConfirmed;
			});
		}
		
		private void OnRunesSellConfirmed()
		{
			modal.OpenLoading();
			var ids = _selectedItems.Select(a => (int)a["rune_seq_id"]).ToArray();
			engine.rpc.Call(EquipmentExpanderBox.SaleRunes(ids), OnRuneSellResult);
		}

		private void OnRuneSellResult(JsonObject result)
		{
			RemoveSelectedItems();
			
			dispatcher.BroadcastEvent("OnGlobalRuneSold");
			modal.CloseLoading(false);
		}
		
		/// <summary>
		/// For the seven non-supply tabs, it returns the popup's IProgress and passes the tab's
		/// current settings. The supply tab opens a tag popup whose result callback applies the
		/// chosen tag. Any other key returns null, although the settings lookup above would already
		/// have thrown for a key missing from _sortFilterSettings.
		/// </summary>
		private IProgress OnClickSort()
		{
			if (m_clicked)
			{
				return (null);
			}
			
			setIsButtonClick();
			
			var setting = _sortFilterSettings[view.selector.selectedKey];
			var args = new ItemSortFilterAction.Args(setting.jobId, setting.sortType, setting.equipType);
			switch (view.selector.selectedKey)
			{
				case "weapon"	: return dispatcher.AddPopupAction<ItemWeaponSortFilterAction>(args, OnSortFilterPopup);
				case "armor"	: return dispatcher.AddPopupAction<ItemArmorSortFilterAction>(args, OnSortFilterPopup);
				case "accessory": return dispatcher.AddPopupAction<ItemAccessorySortFilterAction>(args, OnSortFilterPopup);
				case "hengen"	: return dispatcher.AddPopupAction<ItemCostumeSortFilterAction>(args, OnSortFilterPopup);
				case "material": return dispatcher.AddPopupAction<ItemMaterialSortFilterAction>(args, OnSortFilterPopup);
				case "expander" : return dispatcher.AddPopupAction<ItemExpanderSortFilterAction>(args, OnSortFilterPopup);
				case "rune" : return dispatcher.AddPopupAction<ItemRuneSortFilterAction>(args, OnSortFilterPopup);
				case "supply":
					var b = new ItemSortFilterPopupAction.Args(m_selected_suplly_tag_name);
					dispatcher.AddPopupAction<ItemSortFilterPopupAction>(b, null, (r) => {
						var c = r as ItemSortFilterPopupAction.Result;
						if (c != null)
						{
							OnSortSupplyFilterChanged(c.tag_type);
						}
					}, true);
					return null;
			}
			return (null);
		}
		
		/// <summary>
		/// Resets the supply setting to -1, "new" and null, then stores the tag and rebuilds from
		/// the cached _items; passing null means no reload. SelectEvent is wired again because the
		/// rows were recreated.
		/// </summary>
		private void OnSortSupplyFilterChanged(string _supplySortTag = "all")
		{
			view.detailActivator.Activate("supply");
			_sortFilterSettings[view.selector.selectedKey].jobId = -1;
			_sortFilterSettings[view.selector.selectedKey].sortType = "new";
			_sortFilterSettings[view.selector.selectedKey].equipType = null;

			view.itemSortButton.jobId = -1;
			view.itemSortButton.sortType = "new";
			view.itemSortButton.supllySortType = _supplySortTag;
			
			engine.sound.Se.Play(SystemSoundType.Codes.TABCHANGE, true);
			
			m_selected_suplly_tag_name = _supplySortTag;
			
			view.itemSortButton.interactable = true;
			
			UpdateListItems(null, _supplySortTag);
			_listItems.ForEach(a => a.SelectEvent += OnSelect);
			modal.CloseLoading(false);
		}

		/// <summary>
		/// The popups for the seven non-supply tabs are expected to derive from
		/// ItemSortFilterAction. Otherwise this cast yields null and the subscription throws.
		/// </summary>
		private void OnSortFilterPopup(Brirezo.Core.Action action)
		{
			(action as ItemSortFilterAction).ChangedEvent += OnSortFilterChanged;
		}

		/// <summary>
		/// Stores the choice for the current tab and rebuilds from the cached _items with the
		/// default tag "all", without a new RPC.
		/// </summary>
		private void OnSortFilterChanged(int jobId, string sortType, string equipType = null)
		{
			_sortFilterSettings[view.selector.selectedKey].jobId = jobId;
			_sortFilterSettings[view.selector.selectedKey].sortType = sortType;
			_sortFilterSettings[view.selector.selectedKey].equipType = equipType;

			view.itemSortButton.jobId = jobId;
			view.itemSortButton.sortType = sortType;
			
			engine.sound.Se.Play(SystemSoundType.Codes.TABCHANGE, true);
			
			UpdateListItems();
		}
		
		/// <summary>
		/// The list kind is chosen from the keys of the first entry. An empty or null list goes to
		/// SortEquipments, which uses the current tab's settings and returns an empty list, so no
		/// rows are built.
		/// </summary>
		private void UpdateListItems(JsonCollection newItems = null, string _supply_tag = "all")
		{
			if (newItems != null)
			{
				_items = newItems.Select(a => (JsonDictionary)a).ToList();
			}
			
			var sortedItems = new List<JsonDictionary>();
			if (_items == null || _items.Count == 0)
			{
				// アイテムが0でもここに入れば装備の表示として扱われます
				// そのタブで持っているアイテムがゼロの時はここに入ると思われます
				sortedItems = SortEquipments(_items);
			}
			else if (_items.FirstOrDefault().ContainsKey("equipment_id"))
			{
				sortedItems = SortEquipments(_items);
			}
			else if (_items.FirstOrDefault().ContainsKey("expander_id"))
			{
				sortedItems = SortExpanders(_items);
			}
			else if (_items.FirstOrDefault().ContainsKey("rune_id"))
			{
				sortedItems = SortRunes(_items);
			}
			else
			{
				if (m_args != null && m_args.extra_select)
				{
					view.itemSortButton.interactable = false;
				}
				sortedItems = SortItems(_items, _supply_tag);
			}
			SetListItems(sortedItems);
		}
		
		/// <summary>
		/// A jobId of 0 or less keeps everything. For example, jobId 3 keeps only entries whose
		/// job_id is 3. "equiped" keeps entries with a non-null card_seq_id, "still" keeps the
		/// rest, and any other equipType skips this filter. Both branches build a new list, so
		/// sorting never reorders _items.
		/// </summary>
		private List<JsonDictionary> SortEquipments(List<JsonDictionary> items)
		{
			var setting = _sortFilterSettings[view.selector.selectedKey];
			// フィルタリング
			var a = setting.jobId <= 0
				? items.ToList()
				: items.Where(a1 => (int)a1["job_id"] == setting.jobId).ToList();

			// 装備に対するフィルター処理。装備中、装備外の表示。
			var equipType = setting.equipType;
			if (equipType != null)
			{
				switch (equipType)
				{
					case "equiped":
						a = a.Where(i => i.ContainsKey("card_seq_id") && i["card_seq_id"] != null).ToList();
						break;
					case "still":
						a = a.Where(i => !i.ContainsKey("card_seq_id") || i["card_seq_id"] == null).ToList();
						break;
				}
			}

			// ソート
			a.Sort(SORT_FUNCTIONS[view.selector.selectedKey][setting.sortType]);
			
			return a;
		}
		
		/// <summary>
		/// With no tag or "all", _items itself is sorted in place and returned. With a tag, it
		/// keeps entries that have a "tags" element whose tag_name matches. When none match it
		/// returns null, which SetListItems treats as an empty screen.
		/// </summary>
		private List<JsonDictionary> SortItems(List<JsonDictionary> items, string _filterTags = "all")
		{
			var setting = _sortFilterSettings[view.selector.selectedKey];

			if (string.IsNullOrEmpty(_filterTags) || _filterTags == "all")
			{
				var all_items = items;
				all_items.Sort(SORT_FUNCTIONS[view.selector.selectedKey][setting.sortType]);
				return (all_items);
			}
			else
			{
				var hasTags = items.Where(a => a.ContainsKey("tags")).ToList();
				var tagInclude = hasTags.Where(a => a["tags"].collection.Where(i => (string)i["tag_name"] == _filterTags).ToList().Count > 0).ToList();
				if (tagInclude.Count > 0)
				{
					tagInclude.Sort(SORT_FUNCTIONS[view.selector.selectedKey][setting.sortType]);
				}
				else
				{
					//no item include
					return (null);
				}
				return (tagInclude);
			}
		}
		
		/// <summary>
		/// 301 keeps expanders with used_cost &gt; 0 and 302 keeps those with used_cost 0. Any
		/// other jobId leaves the list unfiltered, and then _items itself is sorted in place.
		/// </summary>
		private List<JsonDictionary> SortExpanders(List<JsonDictionary> items)
		{
			var setting = _sortFilterSettings[view.selector.selectedKey];
			switch (setting.jobId)
			{
				case 301:
					items = items.Where(a => (int)a["used_cost"] > 0).ToList();
					break;
				
				case 302:
					items = items.Where(a => (int)a["used_cost"] == 0).ToList();
					break;
			}
			
			items.Sort(SORT_FUNCTIONS[view.selector.selectedKey][setting.sortType]);
			
			return items;
		}
		
		/// <summary>
		/// A jobId &gt; 0 keeps runes whose tags collection holds that integer value.
		/// </summary>
		private List<JsonDictionary> SortRunes(List<JsonDictionary> items)
		{
			var setting = _sortFilterSettings[view.selector.selectedKey];
			// フィルタリング
			var a = setting.jobId <= 0
				? items.ToList()
				: items.Where(a1 => a1["tags"].collection.Where(i =>	(int)i == setting.jobId).ToList().Count > 0).ToList();

			// ソート
			a.Sort(SORT_FUNCTIONS[view.selector.selectedKey][setting.sortType]);
			
			return a;
		}
		
		/// <summary>
		/// Destroys every existing row and clears the selection before building, so any selection
		/// is lost on each rebuild. A null list ends here with no rows shown.
		/// </summary>
		private void SetListItems(List<JsonDictionary> items)
		{
			StopCoroutine("ItemAdd");
			
			view.itemsScrollRect.ResetPosition();
			view.currentDetailPanel.UnsetItem();
			
			_listItems.ForEach(a => GameObject.Destroy(a.gameObject));
			_listItems.Clear();
			_selectedItems.Clear();
			
			if (items == null)
			{
				return;
			}

			foreach (var item in items)
			{
				var oItem = CreateListItem(item);
				if (item.ContainsKey("equipment_level"))
				{
					oItem.SetEquipmentLevel((int)item["equipment_level"]);
				}
				_listItems.Add(oItem);
			}
		}
		
		/// <summary>
		/// Instantiates the row prefab, fills it and wires selection to OnSelected and
		/// OnUnselected. Passing false to SetParent lets the row take the container's local layout
		/// instead of keeping its world position.
		/// </summary>
		private ListItem CreateListItem(JsonDictionary item)
		{
			var gameObject = Instantiate(view.ListItem);
			var dataItem = gameObject.GetComponent<ListItem>();
			
			if (item.ContainsKey("equipment_level"))
			{
				dataItem.SetEquipmentLevel((int)item["equipment_level"]);
			}
			dataItem.SetItem(item, false);
			dataItem.SelectedEvent += OnSelected;
			dataItem.UnselectedEvent += OnUnselected;
			
			gameObject.transform.SetParent(view.items.transform, false);
			
			return (dataItem);
		}
		
		/// <summary>
		/// Wired only on the supply tab. It calls Unselect on every row.
		/// </summary>
		private void OnSelect(JsonDictionary item)
		{
			foreach (var a in _listItems)
			{
				a.Unselect();
			}
		}
		
		/// <summary>
		/// The panel shows the newest pick. The sell button on the equipment panel is enabled only
		/// when no selected entry is locked and none has a non-null card_seq_id.
		/// </summary>
		private void OnSelected(JsonDictionary item)
		{
			// detail panel
			view.currentDetailPanel.SetItem(item);
			_selectedItems.Add(item);

			if (_selectedItems.Where(i => i.ContainsKey("locked") && (int)i["locked"] == 1).FirstOrDefault() == null)
			{
				if (_selectedItems.Where(i => i.ContainsKey("card_seq_id") && i["card_seq_id"] != null).FirstOrDefault() == null)
				{
					view.equipmentDetailPanel.sellButton.interactable = true;
					return;
				}
			}
			view.equipmentDetailPanel.sellButton.interactable = false;
		}
		
		/// <summary>
		/// If the removed entry was not the last one (index differs from the new Count), the panel
		/// keeps showing the latest pick and only the sell button is recomputed. For example, with
		/// A, B and C selected, unselecting B gives index 1 and Count 2, so C stays shown. IndexOf
		/// returns -1 for an untracked item, and RemoveAt then throws.
		/// </summary>
		private void OnUnselected(JsonDictionary item)
		{
			var index = _selectedItems.IndexOf(item);
			_selectedItems.RemoveAt(index);
			if (index != _selectedItems.Count)
			{
				if (_selectedItems.Where(i => i.ContainsKey("locked") && (int)i["locked"] == 1).FirstOrDefault() == null)
				{
					if (_selectedItems.Where(i => i.ContainsKey("card_seq_id") && i["card_seq_id"] != null).FirstOrDefault() == null)
					{
						view.equipmentDetailPanel.sellButton.interactable = true;
						return;
					}
				}
				view.equipmentDetailPanel.sellButton.interactable = false;
				return;
			}
			
			if (_selectedItems.Count == 0)
			{
				view.currentDetailPanel.UnsetItem();
				return;
			}
			
			// The last selected item was removed, so the panel falls back to the new last one.
			view.currentDetailPanel.SetItem(_selectedItems[_selectedItems.Count - 1]);
			
			if (_selectedItems.Where(i => i.ContainsKey("locked") && (int)i["locked"] == 1).FirstOrDefault() == null)
			{
				if (_selectedItems.Where(i => i.ContainsKey("card_seq_id") && i["card_seq_id"] != null).FirstOrDefault() == null)
				{
					view.equipmentDetailPanel.sellButton.interactable = true;
					return;
				}
			}
			view.equipmentDetailPanel.sellButton.interactable = false;
		}
		
		private void OnViewAdd()
		{
		}
		
		private void OnViewRemove()
		{
		}
		
		/// <summary>
		/// Sets m_clicked at once through ButtonClickTimer. The flag clears after half a second.
		/// </summary>
		private void setIsButtonClick()
		{
			StopCoroutine(ButtonClickTimer());
			StartCoroutine(ButtonClickTimer());
		}
		
		/// <summary>
		/// WaitForSeconds uses scaled time, so the debounce stretches or shrinks with
		/// Time.timeScale.
		/// </summary>
		private IEnumerator ButtonClickTimer()
		{
			m_clicked = true;
			yield return new WaitForSeconds(0.5f);
			m_clicked = false;
		}
	}
}
