/*
 * Drives a two-step screen for taking expanders off equipment. Step one lists equipment of the
 * current part that has at least one used slot, fetched over RPC, cached per part, then filtered
 * and sorted by the job, equip-type and sort choices from the filter popup. Tapping an item and
 * pressing the change button makes it the chosen equipment. Step two shows that equipment's
 * expanders in expanderList and the ones picked for removal in detachExpanderList, both driven by
 * m_selectedExpanders. Each pick or removal rebuilds both lists and checks the needed detach-item
 * count against the owned count; a successful confirm resets the state and reloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;
using Brirezo.Net;
using Brirezo.Views.Item;
using Brirezo.Models;
using Brirezo.Types;
using Brirezo.Services;
using Brirezo.Commands;
using MimeTia;
using Or.DI;
using Or.Serialization;
using Brirezo.Helpers;
using Brirezo.Core;
using UniRx;
using Brirezo.Components;
using Brirezo.Components.UI;
namespace Brirezo.Views.Territory
{
  
  public class ExpanderDetach: Brirezo.Core.Action<AtelierBuildingView>
  {
    public GameObject ListItem = null;
    public GameObject BoxItems = null;
    public Brirezo.Components.UI.ScrollRect scrollRect = null;
    public ItemSortButton itemSortButton = null; //ソート・絞り込みボタン
    public Button currentEquipmentButton = null; //選択中の輝装の「変更」ボタン
    public Button changeEquipButton = null; //輝装を「選択」ボタン
    public Button changeExpanderButton = null; //輝装の輝章を「変更」ボタン
    public Button detachExpanderButton = null; //輝装から輝章を「外す」ボタン
    public Button confirmButton = null; //「選択を確認」ボタン
    public EquipmentDetailPanel currentStatusPanel = null; //選択中の輝装のステータス
    public EquipmentDetailPanel selectEquipStatus = null; //タップして選択中の輝装のステータス
    public GameObject currentEquipmentFrame = null; //選択中の輝装の枠
    public GameObject detachExpanders = null; //装着可能な輝章
    public ExpanderDetailPanel selectExpanderStatus = null; //タップして選択中の輝章のステータス
    public ExpanderDetailPanel detachExpanderStatus = null; //装着している輝章のステータス
    public ExpanderBoxList expanderList = null; //輝章リスト
    public ExpanderBoxList detachExpanderList = null;
    public ExpanderAddIcon expanderAddIcon = null;
    public Text currentItemQuantity = null; //所持取り外しアイテム
    public Text needItemQuantity = null; //必要取り外しアイテム
    public GameObject confirmPopup = null; //必要数所持数
    public GameObject kinkin = null;
    public Text kinkinText = null;

    /// <summary>
    /// Filter and sort state per equipment type; job 0 means no job filter and "all" matches no
    /// equip-type case, so the default lists every item sorted by "new".
    /// </summary>
    private Dictionary<string, JobSortTypePair> _sortFilterSettings = new Dictionary<string, JobSortTypePair>()
    {
      {"equipment", new JobSortTypePair(0, "new", "all")}
    };

    //ソート関数設定
    private static readonly Dictionary<string, Dictionary<string, Comparison<JsonDictionary>>> SORT_FUNCTIONS =
      new Dictionary<string, Dictionary<string, Comparison<JsonDictionary>>>()
      {
      {"equipment", EquipmentSorts.compareFunctions},
      };

    /// <summary>
    /// Kept mutable so OnSortFilterChanged can update the stored setting in place.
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
    /// Only entries with used_slot_count above zero are cached; an empty or absent list for a part
    /// makes OnSortFilterChanged fetch it again.
    /// </summary>
    private Dictionary<int, List<JsonDictionary>> m_equipments = new Dictionary<int, List<JsonDictionary>>(); //輝装（部位ごと）
    /// <summary>
    /// Expanders picked for removal from m_selectedEquipment; their count is also the number of
    /// detach items needed.
    /// </summary>
    private List<JsonDictionary> m_selectedExpanders = new List<JsonDictionary>();
    /// <summary>
    /// m_currentEquipment is the entry tapped in the list; m_selectedEquipment is the one committed
    /// by the change button and left out of the list.
    /// </summary>
    private JsonDictionary m_currentEquipment = null;
    private JsonDictionary m_selectedEquipment = null;
    private ExpanderBoxIcon m_selectedExpanderIcon = null;
    private ExpanderBoxIcon m_detachExpanderIcon = null;
    private ExpanderAddIcon m_expanderAddIcon = null;
    /// <summary>
    /// Detach items owned, set by LoadItems and 0 when the response is null.
    /// </summary>
    private int m_detachItemQuantity = 0;
    private string m_EquipmentType = "equipment"; //輝装の種類
    private int m_partId = 0; //装備部位ID
    private List<ListItem> _listItems = new List<ListItem>();
    /// <summary>
    /// Unsorted source list for UpdateListItems; calling it with null re-sorts this one.
    /// </summary>
    private List<JsonDictionary> _items = new List<JsonDictionary>();
    /// <summary>
    /// True while the first empty-slot add icon is selected, which makes the next change add an
    /// expander instead of replacing one.
    /// </summary>
    private bool m_isAddIconActive = false;

    /// <summary>
    /// SetButton subscribes handlers on every call, so running this twice would register each
    /// handler twice.
    /// </summary>
    public void Initialize()
    {
      changeEquipButton.interactable = false;
      ChangeScene1();
      SetButton();
      StartCoroutine(Load()); //ソート指定したデータ取得
    }

    /// <summary>
    /// Shows the loading modal around the two fetches, equipment first, then the detach-item count.
    /// </summary>
    private IEnumerator Load()
    {
      var modalService = Container.Get<ModalService>();
      modalService.OpenLoading();

      yield return StartCoroutine(LoadEquipments());
      yield return StartCoroutine(LoadItems());

      modalService.CloseLoading();
    }

    /// <summary>
    /// A null response becomes an empty list, and only equipment with a used_slot_count above zero
    /// is cached and listed.
    /// </summary>
    private IEnumerator LoadEquipments()
    {
      engine.rpc.Call(
        EquipmentBox.GetEquipmentsAtPart(m_partId, true, true),
        (JsonObject r) => {
          var equipment = (JsonCollection)r;
          var equipments = new List<JsonDictionary>();

          if (equipment != null)
          {
            equipments = equipment.Select(a => (JsonDictionary)a).ToList();
          }

          m_equipments[m_partId] = equipments.Where(i => i.ContainsKey("used_slot_count") && (int)i["used_slot_count"] > 0).ToList();
          UpdateListItems(m_equipments[m_partId]);
        }
      );
      yield break;
    }

    private IEnumerator LoadItems()
    {
      engine.rpc.Call(
        EquipmentExpanderBox.GetDetachExpanderItem(),
        (JsonObject r) => {
          m_detachItemQuantity = 0;
          if (r != null)
          {
            var equipment = (JsonDictionary)r;
            m_detachItemQuantity = (int)equipment["quantity"];
          }

          currentItemQuantity.text = m_detachItemQuantity.ToString();
        }
      );
      yield break;
    }

    /// <summary>
    /// Points the sort button at the part name for m_partId (0 weapon, 1 armor, 2 accessory; any
    /// other ID throws), removes the chosen equipment from the sorted copy and rebuilds the list
    /// views.
    /// </summary>
    private void UpdateListItems(List<JsonDictionary> newItems = null)
    {
      if (newItems != null)
      {
        _items = newItems;
      }

      List<JsonDictionary> newitems = new List<JsonDictionary>();
      newitems = SortEquipments(_items);

      string[] partType = { "weapon", "armor", "accessory" };
      itemSortButton.sortType = partType[m_partId];
      itemSortButton.jobId = _sortFilterSettings[m_EquipmentType].jobId;

      if (m_selectedEquipment != null)
      {
        newitems.Remove(m_selectedEquipment);
      }

      SetListItems(newitems);
    }

    /// <summary>
    /// Returns a new list: job filter when jobId is above 0, then "equiped" keeps entries with a
    /// non-null card_seq_id, "still" keeps those without, and any other value keeps all; the sort
    /// comparison is looked up by sortType and a missing key throws.
    /// </summary>
    private List<JsonDictionary> SortEquipments(List<JsonDictionary> items)
    {
      JobSortTypePair setting = _sortFilterSettings[m_EquipmentType];
      List<JsonDictionary> result = (setting.jobId <= 0) ? items.ToList() : items.Where(a => (int)a["job_id"] == setting.jobId).ToList();
      var equipType = setting.equipType;

      if (equipType != null)
      {
        switch (equipType)
        {
          case "equiped":
            result = result.Where(a => a.ContainsKey("card_seq_id") && a["card_seq_id"] != null).ToList();
            break;
          case "still":
            result = result.Where(a => !a.ContainsKey("card_seq_id") || a["card_seq_id"] == null).ToList();
            break;
        }
      }

      result.Sort(SORT_FUNCTIONS[m_EquipmentType][setting.sortType]);

      return result;
    }

    /// <summary>
    /// Destroys the old views before creating new ones; the SelectEvent handlers are attached only
    /// after every item exists.
    /// </summary>
    private void SetListItems(List<JsonDictionary> items)
    {
      StopCoroutine("ItemAdd"); //コルーチン再生中にSetItemを実行した時止める
      scrollRect.ResetPosition();
      selectEquipStatus.gameObject.SetActive(false);
      selectExpanderStatus.gameObject.SetActive(false);

      _listItems.ForEach(a => {
        UnityEngine.Object.Destroy(a.gameObject);
      });
      _listItems.Clear();

      foreach (JsonDictionary itemInfo in items)
      {
        var listItem = CreateListItem(itemInfo);

        if (itemInfo.ContainsKey("equipment_level"))
        {
          listItem.SetEquipmentLevel((int)itemInfo["equipment_level"]);
        }

        _listItems.Add(listItem);
      }

      _listItems.ForEach(a => { a.SelectEvent += OnSelect; });
    }

    /// <summary>
    /// Clears the selection on every listed item whenever any item raises SelectEvent.
    /// </summary>
    private void OnSelect(JsonDictionary item)
    {
      foreach (ListItem listItem in _listItems)
      {
        listItem.Unselect();
      }
    }

    private ListItem CreateListItem(JsonDictionary item)
    {
      GameObject obj = UnityEngine.Object.Instantiate(ListItem);
      ListItem listItem = obj.GetComponent<ListItem>();

      if (item.ContainsKey("equipment_level"))
      {
        listItem.SetEquipmentLevel((int)item["equipment_level"]);
      }

      listItem.SetItem(item, false);

      listItem.SelectedEvent += SelectChangeListIcon;
      listItem.UnselectedEvent += UnSelectChangeListIcon;

      obj.transform.SetParent(BoxItems.transform, false);

      return listItem;
    }

    /// <summary>
    /// A null item disables the change button, hides the detail panel and clears
    /// m_currentEquipment; UnSelectChangeListIcon routes through this.
    /// </summary>
    private void SelectChangeListIcon(JsonDictionary item)
    {
      changeEquipButton.interactable = (item != null);

      selectEquipStatus.gameObject.SetActive(item != null);
      selectEquipStatus.SetItem(item);
      m_currentEquipment = item;
    }
    private void UnSelectChangeListIcon(JsonDictionary item)
    {
      SelectChangeListIcon(null);
    }

    private void SetButton()
    {
      expanderList.ClickIconEvent += OnClickExpanderListIcon;
      detachExpanderList.ClickIconEvent += OnClickSelectExpanderListIcon;

      itemSortButton.onClick.AddListener(() => { OnClickSort(); });
      currentEquipmentButton.OnClickAsObservable().Subscribe(_ => OnClickCurrentEquipment());
      changeEquipButton.OnClickAsObservable().Subscribe(_ => OnClickChangeButton());
      changeExpanderButton.OnClickAsObservable().Subscribe(_ => OnClickChangeExpanderButton());
      detachExpanderButton.OnClickAsObservable().Subscribe(_ => OnClickDetachExpanderButton());
      confirmButton.OnClickAsObservable().Subscribe(_ => OnClickConfirmButton());
    }

    /// <summary>
    /// Opens the filter popup preloaded with the current part and setting; its result sets m_partId
    /// before the filter is applied, so a different part is fetched or taken from the cache.
    /// Returns null for any type other than "equipment".
    /// </summary>
    private IProgress OnClickSort()
    {
      var setting = _sortFilterSettings[m_EquipmentType];
      var equipType = m_EquipmentType;
      switch (equipType)
      {
        case "equipment":
          var args = new AtelierEquipFilterPopupAction.Args(m_partId, setting.jobId, setting.sortType, setting.equipType);
          return dispatcher.AddPopupAction<AtelierEquipFilterPopupAction>(args, null,
            r => {
              var result = r as AtelierEquipFilterPopupAction.Result;
              m_partId = result.selectPart;
              OnSortFilterChanged(result.selectJob, result.selectSort, result.selectEquipType);
            }
          );
      }

      return null;
    }

    private void OnSortFilterChanged(int jobId, string sortType, string equipType = null)
    {
      _sortFilterSettings[m_EquipmentType].jobId = jobId;
      _sortFilterSettings[m_EquipmentType].sortType = sortType;
      _sortFilterSettings[m_EquipmentType].equipType = equipType;
      changeEquipButton.interactable = false;
      changeExpanderButton.interactable = false;
      selectEquipStatus.gameObject.SetActive(false);
      selectExpanderStatus.gameObject.SetActive(false);

      Container.Get<Services.SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE, true);

      // Fetches when the part has no cached equipment, including after Refresh emptied it;
      // otherwise re-lists the cache with the new setting.
      if (!m_equipments.ContainsKey(m_partId) || m_equipments[m_partId].Count == 0)
      {
        StartCoroutine(LoadEquipments());
      }
      else
      {
        UpdateListItems(m_equipments[m_partId]);
      }
    }

    private void OnClickExpanderListIcon(ExpanderBoxIcon icon)
    {
      SelectExpanderListIcon(icon);
    }

    /// <summary>
    /// Handles taps in the removal list. The add icon is deselected first so only one target is
    /// active. If the list's selected icon is still the tracked one, it is unselected and the
    /// detach controls hidden; the tracked icon then takes whatever the list now reports, and when
    /// that is non-null the clicked icon is selected and its details shown.
    /// </summary>
    private void OnClickSelectExpanderListIcon(ExpanderBoxIcon icon)
    {
      if (m_isAddIconActive)
      {
        m_expanderAddIcon.UnSelect();
        m_isAddIconActive = false;
      }

      if (detachExpanderList.selectedIcon == m_detachExpanderIcon)
      {
        detachExpanderList.UnSelect(detachExpanderList.selectedIcon);
        detachExpanderButton.interactable = false;
        detachExpanderStatus.gameObject.SetActive(false);
      }

      m_detachExpanderIcon = detachExpanderList.selectedIcon;

      if (null != m_detachExpanderIcon)
      {
        detachExpanderList.Select(icon);
        detachExpanderButton.interactable = true;
        detachExpanderStatus.gameObject.SetActive(true);
        detachExpanderStatus.SetItem(icon.expanderInfo);
      }

      UpdateExpanderButton();
    }

    /// <summary>
    /// Same toggle pattern for expanders attached to the chosen equipment; a non-null result
    /// becomes the expander to move into the removal list.
    /// </summary>
    private void SelectExpanderListIcon(ExpanderBoxIcon icon)
    {
      if (expanderList.selectedIcon == m_selectedExpanderIcon)
      {
        expanderList.UnSelect(expanderList.selectedIcon);
        selectExpanderStatus.gameObject.SetActive(false);
      }

      m_selectedExpanderIcon = expanderList.selectedIcon;

      if (null != m_selectedExpanderIcon)
      {
        expanderList.Select(icon);
        selectExpanderStatus.gameObject.SetActive(true);
        selectExpanderStatus.SetItem(icon.expanderInfo);
      }

      UpdateExpanderButton();
    }

    private void UnSelectExpanderListIcon()
    {
      SelectExpanderListIcon(null);
    }

    private void OnClickCurrentEquipment()
    {
      ChangeScene1();
    }

    /// <summary>
    /// Commits the tapped equipment: clears earlier picks, re-lists without it, loads its
    /// "expanders" into expanderList and moves to step two.
    /// </summary>
    private void OnClickChangeButton()
    {
      if (m_currentEquipment == null) return;

      m_selectedEquipment = m_currentEquipment;
      changeEquipButton.interactable = false;
      currentEquipmentFrame.gameObject.SetActive(false);
      currentStatusPanel.gameObject.SetActive(true);
      currentStatusPanel.SetItem(m_selectedEquipment);
      m_detachExpanderIcon = null;
      m_selectedExpanders.Clear();

      detachExpanderList.Refresh(null);
      UpdateListItems(null);
      expanderList.Initialize(new JsonCollection(m_selectedEquipment["expanders"].collection));

      ChangeScene2();
      SetSelectExpander();
    }

    /// <summary>
    /// Rebuilds the removal list from m_selectedExpanders and fills the remaining used slots with
    /// add icons; a slot_count of 0 or a missing one returns before the list is touched.
    /// </summary>
    public void SetSelectExpander()
    {
      m_expanderAddIcon = null;
      m_isAddIconActive = false;
      m_detachExpanderIcon = null;
      int usedSlotCount = m_selectedEquipment.ContainsKey("used_slot_count") ? (int)m_selectedEquipment["used_slot_count"] : 0;
      int slotCount = m_selectedEquipment.ContainsKey("slot_count") ? (int)m_selectedEquipment["slot_count"] : 0;
      int selectExpanderCount = m_selectedExpanders.Count;

      if (slotCount == 0)
      {
        return;
      }

      detachExpanderList.Initialize(new JsonCollection(m_selectedExpanders));

      bool isAddIcon = true;
      // Example: usedSlotCount 3 with 1 picked expander creates icons for i = 2 and 3; only the
      // one at i = 2 is the selected, clickable add icon.
      for (int i = 1; i <= usedSlotCount; i++)
      {
        if (selectExpanderCount < i)
        {
          ExpanderAddIcon obj = UnityEngine.Object.Instantiate(expanderAddIcon);
          ExpanderAddIcon itemView = obj.GetComponent<ExpanderAddIcon>();

          itemView.Initialize(isAddIcon);
          if (isAddIcon)
          {
            m_expanderAddIcon = itemView;
            m_expanderAddIcon.Select();
            m_expanderAddIcon.addButton.OnClickAsObservable().Subscribe(_ =>OnClickExpanderAddIcon());
            m_isAddIconActive = true;
          }

          obj.transform.SetParent(detachExpanderList.placeHolder.transform, false);
          isAddIcon = false;
        }
      }

      UpdateExpanderButton();
    }

    /// <summary>
    /// Deselects any removal-list icon and toggles the add icon, so a later change adds rather than
    /// replaces.
    /// </summary>
    private void OnClickExpanderAddIcon()
    {
      if (detachExpanderList.selectedIcon)
      {
        detachExpanderList.UnSelect(detachExpanderList.selectedIcon);
        m_detachExpanderIcon = null;
      }

      if (m_isAddIconActive)
      {
        m_expanderAddIcon.UnSelect();
        m_isAddIconActive = false;
      }
      else
      {
        m_expanderAddIcon.Select();
        m_isAddIconActive = true;
      }

      UpdateExpanderButton();
    }
    private void OnClickChangeExpanderButton()
    {
      // Needs a picked attached expander plus a target: the active add icon or a selected
      // removal-list icon.
      if (null == m_selectedExpanderIcon || (!m_isAddIconActive && detachExpanderList.selectedIcon == null)) return;

      // Replacing: the entry whose expander_seq_id matches the tracked removal icon is dropped
      // before the new one is added.
      if (m_detachExpanderIcon != null) //置き換える
      {
        m_selectedExpanders = m_selectedExpanders.Where(i => !(m_detachExpanderIcon.expanderInfo["expander_seq_id"] == i["expander_seq_id"])).ToList();
      }

      m_selectedExpanders.Add(m_selectedExpanderIcon.expanderInfo);

      UpdateExpander();
    }

    private void OnClickDetachExpanderButton()
    {
      if (null == m_detachExpanderIcon) return;

      m_selectedExpanders = m_selectedExpanders.Where(i => !(m_detachExpanderIcon.expanderInfo["expander_seq_id"] == i["expander_seq_id"])).ToList();

      UpdateExpander();
    }

    /// <summary>
    /// RefreshExpanderList clears m_selectedExpanderIcon before SetSelectExpander calls
    /// UpdateExpanderButton, so the change button ends disabled until a new pick.
    /// </summary>
    private void UpdateExpander()
    {
      m_detachExpanderIcon = null;
      selectExpanderStatus.gameObject.SetActive(false);
      detachExpanderStatus.gameObject.SetActive(false);
      RefreshExpanderList();
      SetSelectExpander();
      UpdateConfirmButton();
      UpdateDetachItemQuantity();
    }

    /// <summary>
    /// Greys out and disables attached expanders already picked, matched by expander_seq_id, and
    /// re-enables the rest.
    /// </summary>
    private void RefreshExpanderList()
    {
      m_selectedExpanderIcon = null;
      expanderList.UnSelect(expanderList.selectedIcon);

      bool existSelectedExpanders = m_selectedExpanders.Count > 0;
      int[] usedExpanderId = existSelectedExpanders ? m_selectedExpanders.Select(i => (int)i["expander_seq_id"]).ToArray() : null;

      foreach (ExpanderBoxIcon item in expanderList.GetComponentsInChildren<ExpanderBoxIcon>())
      {
        item.nonActive.SetActive(existSelectedExpanders && usedExpanderId.Contains((int)item.expanderInfo["expander_seq_id"]));
        item.selectedGrow.SetActive(false);
        item.button.interactable = (!existSelectedExpanders || !usedExpanderId.Contains((int)item.expanderInfo["expander_seq_id"]));
      }
    }

    private void UpdateConfirmButton()
    {
      kinkin.gameObject.SetActive(m_selectedExpanders.Count == 0);
      confirmPopup.gameObject.SetActive(m_selectedExpanders.Count > 0);
    }

    /// <summary>
    /// One detach item per picked expander. Example: owning 2 with 3 picked turns the owned count
    /// red and disables confirm; owning 3 allows it.
    /// </summary>
    private void UpdateDetachItemQuantity()
    {
      int detachItemQuantity = m_selectedExpanders.Count();
      needItemQuantity.text = detachItemQuantity.ToString();
      currentItemQuantity.color = detachItemQuantity > m_detachItemQuantity ? Color.red : Color.white;
      confirmButton.interactable = detachItemQuantity <= m_detachItemQuantity;
    }

    private void UpdateExpanderButton()
    {
      // Change needs both a source expander and a target slot; detach needs only a selected
      // removal-list icon.
      changeExpanderButton.interactable = ((m_isAddIconActive || m_detachExpanderIcon != null) && m_selectedExpanderIcon != null);
      detachExpanderButton.interactable = (m_detachExpanderIcon != null);
    }

    /// <summary>
    /// Step one view: hides the expander panels and shows the guide asking for an equipment choice.
    /// </summary>
    private void ChangeScene1()
    {
      selectEquipStatus.gameObject.SetActive(false);
      detachExpanders.gameObject.SetActive(false);
      expanderList.gameObject.SetActive(false);
      selectExpanderStatus.gameObject.SetActive(false);
      detachExpanderStatus.gameObject.SetActive(false);
      confirmPopup.gameObject.SetActive(false);

      currentEquipmentFrame.gameObject.SetActive(true);
      kinkin.gameObject.SetActive(true);
      kinkinText.text = "まず、装備を選択するぞ。";
    }

    /// <summary>
    /// Step two view: shows both expander lists and the guide asking for an expander choice.
    /// </summary>
    private void ChangeScene2()
    {
      selectExpanderStatus.gameObject.SetActive(false);
      detachExpanderStatus.gameObject.SetActive(false);
      selectEquipStatus.gameObject.SetActive(false);
      confirmPopup.gameObject.SetActive(false);

      detachExpanders.gameObject.SetActive(true);
      expanderList.gameObject.SetActive(true);
      kinkin.gameObject.SetActive(true);
      kinkinText.text = "次に、はずしたい輝章をタップして選択だ。";
    }
    private void OnClickConfirmButton()
    {
      // The popup gets a new list of the picks; on success the screen resets and reloads.
      var args = new ExpanderDetachConfirmAction.Args(new JsonDictionary(m_selectedEquipment), new List<JsonDictionary>(m_selectedExpanders));
      dispatcher.AddPopupAction<ExpanderDetachConfirmAction>(args, null, r => {
        var result = r as ExpanderDetachConfirmAction.Result;
        if (result.success)
        {
          Refresh();
        }
      });
    }

    /// <summary>
    /// After LoadEquipments, _items refers to this same cached list, so clearing it also empties
    /// the list source until a new list is assigned.
    /// </summary>
    private void Refresh()
    {
      m_equipments[m_partId].Clear();
      m_selectedExpanders.Clear();

      m_selectedEquipment = null;
      m_currentEquipment = null;
      m_selectedExpanderIcon = null;
      m_detachExpanderIcon = null;
      m_expanderAddIcon = null;
      currentStatusPanel.SetItem(null);

      ChangeScene1();
      StartCoroutine(Load());
    }
  }
}
