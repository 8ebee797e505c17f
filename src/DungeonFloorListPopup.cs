/*
 * Builds a paged popup listing dungeon floors from a JSON collection, six per page, and reports
 * which floor the player picks. setFloorItems destroys the previous page's root object and
 * instantiates a new root plus one item per floor on the current page. It stores the floors,
 * dungeon id and camp info so the page buttons and flick gestures can rebuild later pages.
 * Clicking an item calls setCurrentMissionStatus, which records the selection, lights the mission
 * stars and highlights the matching item. setUP must run first to wire the buttons and the flick
 * listener.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Or.Serialization;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;

public class DungeonFloorListPopup :MonoBehaviour
{
  /// <summary>
  /// Number of items per page, and also the size of m_itemObjs.
  /// </summary>
  private int m_listItemLimit = 6;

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
  private GameObject FloorListRoot;
  [SerializeField]
  private GameObject FloorListItem;

  [SerializeField]
  private Image[] CurrentMissionStar;
  [SerializeField]
  private Text[] CurrentMissionText;

  [SerializeField]
  private GameObject ArrowSprite_Back;
  [SerializeField]
  private GameObject ArrowSprite_Next;

  [SerializeField]
  private Text Page_text;
  [SerializeField]
  private Sprite[] starIconsSprites;
  private enum starIconsSpriteParams
  {
    DARK = 0,
    LIGHT,
  }

  /// <summary>
  /// Holds the first floor passed to setCurrentMissionStatus after a fresh load, with 0 meaning
  /// none yet. Pressing Enter on that same floor closes the popup instead of raising EnterEvent.
  /// </summary>
  private int m_first_floor_index = 0;
  private int m_selected_floor_index = 0;
  /// <summary>
  /// Zero-based page index, clamped by the page handlers to the range 0..m_listPageMax.
  /// </summary>
  private int m_current_listPage = 0;
  private int m_listPageMax = 0;
  private GameObject m_listItem_root_obj = null;
  private GameObject[] m_itemObjs = null;
  private JsonCollection m_floors = null;
  private int m_dungeon_id = 0;
  private JsonDictionary m_campinfo = null;

  public event Action PopupCloseEvent;
  public event Action<int> EnterEvent;

  /// <summary>
  /// Each call adds another set of listeners. A FlickEventer component must be on the same
  /// GameObject, or the last line throws.
  /// </summary>
  public void setUP()
  {
    CloseButton.onClick.AddListener(()=>
      {
        PopupClose();
      });

    EnterButton.onClick.AddListener(()=>
      {
        OnClickEnter();
      });

    ListNextButton.onClick.AddListener(()=>
      {
        OnClickNext();
      });
    ListBackButton.onClick.AddListener(()=>
      {
        OnClickBack();
      });

    GetComponent<Or.Events.FlickEventer>().SetLister(OnFlick);
  }

  // Popupの表示を切り替える
  public void PopupActiveSelf( bool _isActive )
  {
    PopupBase.SetActive( _isActive );
  }

  // ダンジョンフロアリストの表示
  public void setFloorItems( JsonCollection _floors , bool _isPageChange = false ,int _dungeon_id = 0, JsonDictionary _campinfo = null)
  {
    // Only a fresh load resets the page and first-floor tracking and stores the data. The arrows
    // stay hidden here until PageChangeButtonActive recalculates them.
    if (_isPageChange == false) {
      m_current_listPage = 0;
      m_first_floor_index = 0;
      if( m_floors != null ){
        m_floors = null;
      }
      m_floors = _floors;
      m_dungeon_id = _dungeon_id;
      m_campinfo = _campinfo;
      ArrowSprite_Back.SetActive(false);
      ArrowSprite_Next.SetActive(false);
    }
    // Item objects are parented under this root, so destroying the root removes the whole previous
    // page.
    if (m_listItem_root_obj != null) {
      GameObject.Destroy( m_listItem_root_obj );
      m_listItem_root_obj = null;
    }

    m_listPageMax = 0;
    // With an empty collection, the page text and buttons keep their previous state and no items
    // are built.
    if (_floors.Count >= 1) {
      if ( _floors.Count > m_listItemLimit) {
        // Integer division runs before CeilToInt, so this is floor((Count - 1) / 6). m_listPageMax is a
        // zero-based last page index, so 13 floors gives 2 (pages 0..2) and 12 floors gives
        // 1 (pages 0..1).
        m_listPageMax = Mathf.CeilToInt ((_floors.Count - 1) / m_listItemLimit);
      }
      Page_text.text = (m_current_listPage + 1).ToString()  + "/" + (m_listPageMax + 1).ToString();
      PageChangeButtonActive();
    }

    int floor_cnt = 0;
    int floor_index = 0;
    m_itemObjs = null;
    m_itemObjs = new GameObject[m_listItemLimit];
    foreach(JsonDictionary floor in _floors){
      floor_index++;
      // Skips entries that belong to earlier pages. On page 1, the first six entries are skipped.
      // Entries without "floor_index" still count toward this skip but are never built.
      if ((floor_index - 1) < (m_current_listPage  *  m_listItemLimit)){
        continue;
      }
      if(floor.ContainsKey("floor_index")){
        int floor_num = 0;
        floor_num = (int)floor["floor_index"];
        bool[] floor_missions = getMissions( floor );

        // The root is created lazily with the first built item. A page with no buildable entries
        // leaves m_listItem_root_obj null.
        if (floor_cnt == 0) {
          // リストを生成
          m_listItem_root_obj = Instantiate( FloorListRoot ) as GameObject;
          m_listItem_root_obj.transform.SetParent( ContentRoot );
        }

        // フロアアイテムを生成
        m_itemObjs[floor_cnt] = Instantiate( FloorListItem ) as GameObject;
        m_itemObjs[floor_cnt].transform.SetParent( m_listItem_root_obj.transform );
        DungeonFloorListItem item = m_itemObjs[floor_cnt].GetComponent<DungeonFloorListItem>();
        bool openFloor = false;
        // Marks the floor where the camp info's dungeon id and floor number both match. Once
        // _campinfo is non-null, it must contain both keys or the casts throw.
        if (_campinfo != null && _dungeon_id == (int)_campinfo["dungeon_id"] && floor_num == (int)_campinfo["floor_index"]) {
          openFloor = true;
        }
        item.Init( floor_num , floor_missions ,openFloor);
        item.ClickItemEvent += OnClickItem;

        floor_cnt++;
        // Stops after six items, so only the current page's entries are instantiated.
        if ( floor_cnt >= m_listItemLimit ) {
          floor_cnt = 0;
          break;
        }

      }
    }
    // After a page change, re-applies the highlight so the selected floor stays marked if it
    // appears on the new page.
    if(_isPageChange){
      itemSelect();
    }

    return;
  }

  // フロアのJsonの辞書を返す
  private JsonDictionary getCurrentFloor( int _floor_Index )
  {
    // Matches on the "floor_index" value rather than the list position, and returns the first
    // match or null.
    if( m_floors == null ){
      return null;
    }

    foreach(JsonDictionary floor in m_floors){
      if(floor.ContainsKey("floor_index")){
        if( _floor_Index == (int)floor["floor_index"]){
          return floor;
        } 
      }
    }
    return null;
  }

  // ゾーンのミッション項目の配列を返す
  private bool[] getMissions( JsonDictionary _floor )
  {
    // Always returns three flags. Missions without "attained" are skipped, so later flags stay
    // false. A fourth mission carrying "attained" would throw IndexOutOfRangeException.
    bool[] flags = new bool[3];

    if( _floor.ContainsKey("missions") ){
      JsonCollection missions = (JsonCollection)_floor["missions"];
      int mission_cnt = 0;
      foreach (JsonDictionary mission in missions)
      {
        if(mission.ContainsKey("attained")){
          var attained = (bool)mission["attained"];
          flags[mission_cnt] = attained;
          mission_cnt++;
        }
      }
    }
    return flags;
  }

  // ミッション状態の表示
  public void setCurrentMissionStatus( int _floor_Index )
  {
    // The first call after a fresh load fixes m_first_floor_index to this floor.
    if( m_first_floor_index == 0){
      m_first_floor_index = _floor_Index;
    }
    m_selected_floor_index = _floor_Index;

    JsonDictionary floor = getCurrentFloor( _floor_Index );
    if(floor != null){
      bool[] missions = getMissions( floor );
  
      int mission_cnt = 0;
      // Walks all three flags, so CurrentMissionStar and CurrentMissionText need at least three
      // elements. Attained missions get the LIGHT sprite and yellow text (1,1,0); the others get
      // DARK and white.
      foreach( bool _attained in missions){
        if( _attained == true){
          CurrentMissionStar[mission_cnt].sprite = starIconsSprites[(int)starIconsSpriteParams.LIGHT];
          CurrentMissionText[mission_cnt].color = new Color(1.0f, 1, 0, 1f);
        }else{
          CurrentMissionStar[mission_cnt].sprite = starIconsSprites[(int)starIconsSpriteParams.DARK];
          CurrentMissionText[mission_cnt].color = new Color(1.0f, 1, 1.0f, 1.0f);
        }
        mission_cnt++;
      }
    }
    // Runs even when the floor isn't found, so the item highlight still follows the selection.
    itemSelect();
  }

  private void itemSelect()
  {
    if (m_itemObjs != null) {
      foreach (GameObject item in m_itemObjs) {
        if (item != null) {
          DungeonFloorListItem dungeonFloor = item.GetComponent<DungeonFloorListItem>();
          int floor_index_temp = dungeonFloor.getFloorIndex();
          // Exactly the items whose floor index equals the selection are highlighted; all others
          // are cleared.
          if (floor_index_temp == m_selected_floor_index) {
            dungeonFloor.selected(true);
          } else {
            dungeonFloor.selected(false);
          }
        }
      }
    }
  }

  private void OnClickItem( int _floor_index )
  {
    // ミッション状態の表示を更新
    setCurrentMissionStatus( _floor_index );
    m_selected_floor_index = _floor_index;
  }

  // シナリオフロアに入る
  private void OnClickEnter()
  {
    // A value of 0 means no floor has been selected, so Enter just closes the popup.
    if (m_selected_floor_index == 0) {
      PopupClose ();
      return;
    }
    if (m_first_floor_index == m_selected_floor_index) {
      PopupClose ();
      return;
    }
    if( EnterEvent != null ){
      EnterEvent( m_selected_floor_index );
    }
  }

  // Popupを閉じる
  public void PopupClose()
  {
    if( PopupCloseEvent != null ){
      PopupCloseEvent();
    }
  }

  private void PageChangeButtonActive ()
  {
    // With a single page, both buttons are hidden. Otherwise the buttons stay visible even at
    // either end, and only the arrow sprites show which directions can move.
    if (m_listPageMax <= 0) {
      ArrowSprite_Back.SetActive (false);
      ArrowSprite_Next.SetActive (false);
      ListNextButton.gameObject.SetActive (false);
      ListBackButton.gameObject.SetActive (false);
    } else {
      ListNextButton.gameObject.SetActive (true);
      ListBackButton.gameObject.SetActive (true);

      if (m_current_listPage <= 0) {
        ArrowSprite_Back.SetActive (false);
      } else {
        ArrowSprite_Back.SetActive (true);
      }
      if (m_current_listPage >= m_listPageMax){
        ArrowSprite_Next.SetActive (false);
      } else {
        ArrowSprite_Next.SetActive (true);
      }
    }

  }
  public void OnClickBack()
  {
    // Comparing with the old page means the rebuild and the click sound happen only when the page
    // actually moves. On page 0, the clamp leaves it unchanged.
    int currentPage = m_current_listPage;
    m_current_listPage--;
    if( m_current_listPage <= 0 ){
      m_current_listPage = 0;
    }
    if (currentPage != m_current_listPage) {
      setFloorItems (m_floors, true, m_dungeon_id, m_campinfo);
      Container.Get<SoundService> ().Se.Play (SystemSoundType.Codes.CLICK, true);
    }
  }
  public void OnClickNext()
  {
    int currentPage = m_current_listPage;
    m_current_listPage++;
    // Clamps at the last page index. With 13 floors, m_listPageMax is 2, so pressing Next on page
    // 2 does nothing.
    if( m_current_listPage >= m_listPageMax ){
      m_current_listPage = m_listPageMax;
    }
    if (currentPage != m_current_listPage) {
      setFloorItems (m_floors, true, m_dungeon_id, m_campinfo);
      Container.Get<SoundService> ().Se.Play (SystemSoundType.Codes.CLICK, true);
    }
  }

  private void OnFlick(Or.Events.FlickEventer.Param param){
    float angle = param.angle;
    float distance = param.distance;
    // Flicks in the 70..110 and -110..-70 ranges are ignored. Angles of 150 or more, or -150 or
    // less, go forward; angles within ±30 go back. Angles in the gaps between these ranges do
    // nothing.
    if (angle >= 70 && angle <= 110) { // 上の画面外
    } else if (angle >= -110 && angle <= -70) { // 下の画面外
    } else if (angle >= 150 || angle <= -150) { // 右の画面外
      OnClickNext();
    } else if (angle <= 30 && angle >= -30) { // 左の画面外
      OnClickBack();
    }
  }
}
