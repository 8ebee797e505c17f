/*
 * Builds and runs a popup for choosing a dungeon area. After setUP wires the close and enter
 * buttons, setAreaItems rebuilds the list from JSON area entries, creating a row container and a
 * DungeonAreaListItem for each entry that has a dungeon_id. Item clicks update the selected id and
 * its highlight, and Enter either raises EnterEvent with that id or just closes. The popup never
 * hides itself: closing only raises PopupCloseEvent, and PopupActiveSelf toggles the base object
 * for whoever listens.
 */
using System;
using Or.Serialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DungeonAreaListPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject PopupBase;

    [SerializeField]
    private Transform ContentRoot;

    [SerializeField]
    private Button CloseButton;

    [SerializeField]
    private Button EnterButton;

    [SerializeField]
    private Button ListNextButton;

    [SerializeField]
    private Button ListBackButton;

    [SerializeField]
    private GameObject AreaListRoot;

    [SerializeField]
    private GameObject AreaListItem;

    GameObject m_listItem_root_obj;
    GameObject[] m_itemObjs;
    /// <summary>
    /// setAreaItems builds at most this many items and ignores the rest of the collection.
    /// </summary>
    int m_listItemLimit = 6;

    int m_first_dungeon_id;
    int m_selected_dungeon_id;

    JsonCollection m_Dungeons;

	// Events
    public event Action PopupCloseEvent;

    public event Action<int> EnterEvent;


    public void PopupActiveSelf(bool _isActive)
    {
        PopupBase.SetActive(_isActive);
    }

    public void setUP()
    {
        CloseButton.onClick.AddListener(PopupClose);
        EnterButton.onClick.AddListener(OnClickEnter);
    }


    public void setAreaItems(JsonCollection _DungeonsInfo, int _dungeon_id, bool _isPageChange = false, JsonDictionary _campinfo = null)
    {
        m_first_dungeon_id = 0;
        
        if (m_Dungeons != null) { m_Dungeons = null; }
        m_Dungeons = _DungeonsInfo;

        // The field was just set to 0, so the guard always passes; the first id is always the one
        // passed in and marks where the popup was opened from.
        if (m_first_dungeon_id == 0) { m_first_dungeon_id = _dungeon_id; }
        m_selected_dungeon_id = _dungeon_id;

        if (m_listItem_root_obj != null)
        {
            // Drops the previous list, with all its items, before building a new one.
            Destroy(m_listItem_root_obj);
            m_listItem_root_obj = null;
        }

        if (_DungeonsInfo != null)
        {
            int count = 0;
            int dungeon_layer = 0;

            m_itemObjs = null;
            m_itemObjs = new GameObject[m_listItemLimit];

            foreach (JsonDictionary areadata in _DungeonsInfo)
            {
                if (areadata.ContainsKey("dungeon_id"))
                {
                    int dungeon_id = (int)areadata["dungeon_id"];

                    // The container is created on the first entry that has a dungeon_id, so a
                    // collection with none leaves no list at all.
                    if (count == 0)
                    {
                        GameObject _obj = Instantiate(AreaListRoot);
                        m_listItem_root_obj = _obj;
                        m_listItem_root_obj.transform.SetParent(ContentRoot);
                    }


                    m_itemObjs[count] = Instantiate(AreaListItem);
                    m_itemObjs[count].transform.SetParent(m_listItem_root_obj.transform);
                    DungeonAreaListItem dalt = m_itemObjs[count].GetComponent<DungeonAreaListItem>();
                    bool setbool = false;
                    if (_campinfo != null)
                    {
                        // Only the entry whose id equals the camp's dungeon_id shows the camp
                        // icon; the camp info must carry that key.
                        if (dungeon_id == (int)_campinfo["dungeon_id"]) { setbool = true; }
                    }
                    dalt.Init(dungeon_id, setbool);

                    dalt.ClickItemEvent += OnClickItem;

                    count++;
                    // Entries without dungeon_id are skipped and do not count; after six built
                    // items the loop stops.
                    if (count >= m_listItemLimit)
                    {
                        count = 0;
                        break;
                    }
                }
            }
        }
    }

    void itemSelect()
    {
        if (m_itemObjs != null)
        {
            foreach (GameObject floor_obj in m_itemObjs)
            {
                if (floor_obj != null)
                {
                    DungeonAreaListItem dfliCom = floor_obj.GetComponent<DungeonAreaListItem>();

                    int dungeon_id = dfliCom.getDungeonID();

                    if (dungeon_id == m_selected_dungeon_id) { dfliCom.selected(true); }
                    else { dfliCom.selected(false); }
                }
            }
        }
    }

    void OnClickItem(int _dungeon_id)
    {
        m_selected_dungeon_id = _dungeon_id;

        itemSelect();
    }

    void OnClickEnter()
    {
        if (m_selected_dungeon_id == 0)
        {
            PopupClose();
            return;
        }

        // Confirming the area the popup was opened with closes instead of entering: opened on
        // 1201, clicking 1301 then Enter raises EnterEvent(1301), while clicking back to 1201 only
        // closes.
        if (m_first_dungeon_id == m_selected_dungeon_id)
        {
            PopupClose();
            return;
        }

        if (EnterEvent != null)
        {
            EnterEvent(m_selected_dungeon_id);
        }
    }

    public void PopupClose()
    {
        if (PopupCloseEvent != null)
        {
            PopupCloseEvent();
        }
    }

}
