/*
 * Builds a list of achievement entries from a JSON collection and controls which entries are
 * visible, by category tab and by attained state. setAchievement must be called before the first
 * Init, because MakeList reads the stored collection and creates one list item per entry. Each tab
 * or filter button writes frame_Category or m_attainedStatus and then reruns CategorySetList,
 * which works out each item's visibility from both values together. A selection on any item is
 * raised again through ListItemSelectEvent with the source tag "List".
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using System.Collections.Generic;
using Brirezo.Models;
using Brirezo.Helpers;
using UniLinq;

public class AchievementListUI : AchievementUIbase
{
    /// <summary>
    /// Raw achievement data handed in by setAchievement. MakeList expects each element to be a
    /// JsonDictionary.
    /// </summary>
    private JsonCollection m_achievement_all;

    /// <summary>
    /// Active tab. It is never assigned before the first refresh, so it starts as the first enum
    /// value, COLLECTION, and the first CategorySetList shows category 0 items.
    /// </summary>
    private AchievementCategory frame_Category;

    public GameObject ListItemObj;
    public Transform ListRoot;

    /// <summary>
    /// Stays null until MakeList runs. Init uses this null check to build the list only once.
    /// </summary>
    private List<AchievementListItem> ListItems;

    private List<JsonDictionary> _Items;
    
    [SerializeField] private Button button_collection;
    [SerializeField] private Button button_memorial;

    [SerializeField] private Button button_sortAll;
    [SerializeField] private Button button_sortAttained;
    [SerializeField] private Button button_sortNotAttained;
    private enum attainedStatus
    {
        all,
        attained,
        not_attained
    };

    [SerializeField] private GameObject button_collection_off;
    [SerializeField] private GameObject button_memorial_off;
    private attainedStatus m_attainedStatus = attainedStatus.all;

    /// <summary>
    /// Raised with the selected achievement id and the fixed source tag "List".
    /// </summary>
    public event System.Action<string, string> ListItemSelectEvent;

    public void setAchievement(JsonCollection _col)
    {
        m_achievement_all = _col;
    }

    /// <summary>
    /// Builds the list on the first call only, then applies the current tab and filter. Button
    /// listeners are added on every call, so a second call makes each button run its handler one
    /// more time per click.
    /// </summary>
    public void Init()
    {
        if (ListItems == null)
        {
            MakeList();
        }
        CategorySetList();

        button_collection.onClick.AddListener(OnCollectionListOpen);
        button_memorial.onClick.AddListener(OnMemorialListOpen);

        button_sortAll.onClick.AddListener(OnSortAll);
        button_sortAttained.onClick.AddListener(OnSortAttained);
        button_sortNotAttained.onClick.AddListener(OnSortNotAttained);
    }

    private void MakeList()
    {
        // The cast throws if any element is not a JsonDictionary.
        _Items = m_achievement_all.Select(a =>
        {
            return (JsonDictionary)a;
        }).ToList();

        ListItems = new List<AchievementListItem>();

        foreach (JsonDictionary _d in _Items)
        {
            GameObject _listObj = Instantiate(ListItemObj);
            // Each instance is parented under ListRoot in data order, so the list follows the
            // order of the collection.
            _listObj.transform.SetParent(ListRoot);

            var listItem = _listObj.GetComponent<AchievementListItem>();
            listItem.setParam(_d);
            listItem.SelectEvent += OnSelectListItem;
            ListItems.Add(listItem);
        }

        // Sets the filter buttons to match m_attainedStatus from the start.
        SortToggle();
    }

    /// <summary>
    /// Visibility depends on both the tab and the attained filter. _bool_off is true only on the
    /// MEMORIAL tab and controls category 1 items. _bool_on is true only on COLLECTION and controls
    /// category 0 items. On ALL neither flag is set and the tab buttons are left as they were, so
    /// items of both categories are hidden. Items with any other category value are never touched.
    /// Example: MEMORIAL with the attained filter shows only attained category 1 items and hides
    /// all category 0 items.
    /// </summary>
    private void CategorySetList()
    {
        var _bool_off = false;
        var _bool_on = false;

        switch (frame_Category) {
            // The active tab's button is replaced by its off object, and the other tab's button
            // stays clickable so the user can switch.
            case AchievementCategory.MEMORIAL:
                _bool_off = true;
                _bool_on = false;
                button_collection.gameObject.SetActive(true);
                button_collection_off.SetActive(false);
                button_memorial.gameObject.SetActive(false);
                button_memorial_off.SetActive(true);
                break;
            case AchievementCategory.COLLECTION:
                _bool_off = false;
                _bool_on = true;
                button_collection.gameObject.SetActive(false);
                button_collection_off.SetActive(true);
                button_memorial.gameObject.SetActive(true);
                button_memorial_off.SetActive(false);
                break;
        }

        foreach (var item in ListItems)
        {
            if (item.getCategory() == 1)
            {
                switch (m_attainedStatus)
                {
                    case attainedStatus.attained:
                        if (item.getAttained())
                        {
                            item.gameObject.SetActive(_bool_off);
                        }
                        else
                        {
                            item.gameObject.SetActive(false);
                        }
                        break;
                    case attainedStatus.not_attained:
                        if (item.getAttained())
                        {
                            item.gameObject.SetActive(false);
                        }
                        else
                        {
                            item.gameObject.SetActive(_bool_off);
                        }
                        break;
                    default:
                        // With the all filter, visibility follows the tab alone.
                        item.gameObject.SetActive(_bool_off);
                        break;
                }
            }
            else if (item.getCategory() == 0)
            {
                switch (m_attainedStatus)
                {
                    case attainedStatus.attained:
                        if (item.getAttained())
                        {
                            item.gameObject.SetActive(_bool_on);
                        }
                        else
                        {
                            item.gameObject.SetActive(false);
                        }
                        break;
                    case attainedStatus.not_attained:
                        if (item.getAttained())
                        {
                            item.gameObject.SetActive(false);
                        }
                        else
                        {
                            item.gameObject.SetActive(_bool_on);
                        }
                        break;
                    default:
                        item.gameObject.SetActive(_bool_on);
                        break;
                }
            }
        }
    }

    public void OnCollectionListOpen()
    {
        frame_Category = AchievementCategory.COLLECTION;
        CategorySetList();
    }

    public void OnMemorialListOpen()
    {
        frame_Category = AchievementCategory.MEMORIAL;
        CategorySetList();
    }

    /// <summary>
    /// Each filter handler first refreshes item visibility, then updates the filter button states.
    /// </summary>
    public void OnSortAll()
    {
        m_attainedStatus = attainedStatus.all;
        CategorySetList();
        SortToggle();
    }

    public void OnSortAttained()
    {
        m_attainedStatus = attainedStatus.attained;
        CategorySetList();
        SortToggle();
    }

    public void OnSortNotAttained()
    {
        m_attainedStatus = attainedStatus.not_attained;
        CategorySetList();
        SortToggle();
    }

    /// <summary>
    /// Enables all three filter buttons, then disables the one for the current filter. For example,
    /// not_attained leaves only button_sortNotAttained non-interactable, and all is handled by the
    /// default branch.
    /// </summary>
    private void SortToggle()
    {
        button_sortAll.interactable = true;
        button_sortAttained.interactable = true;
        button_sortNotAttained.interactable = true;

        switch (m_attainedStatus)
        {
            case attainedStatus.attained:
                button_sortAttained.interactable = false;
                break;
            case attainedStatus.not_attained:
                button_sortNotAttained.interactable = false;
                break;
            default:
                button_sortAll.interactable = false;
                break;
        }
    }


    /// <summary>
    /// Passes a list item's selection on and adds the tag "List" so subscribers can tell this
    /// source from others.
    /// </summary>
    private void OnSelectListItem(string _achievment_id)
    {
        if (ListItemSelectEvent != null)
        {
            ListItemSelectEvent(_achievment_id, "List");
        }
    }
}
