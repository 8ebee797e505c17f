/*
 * Draws a grid dungeon map from a JSON description and drives the player's walk across it.
 * setDungeonInfo stores the map data, makeChipRootObjs creates one holder per map row, and
 * MakeMapField then computes cell coordinates and builds the unit, symbols and clickable cells, so
 * these must run in that order. Clicking a cell opens an enter popup. Confirming it calls the
 * server Enter command and walks the unit through the returned cell list with coroutines, stopping
 * at cells that carry events, fairies or a pending give-up. Replies and outcomes leave through the
 * public events, and the Finish command closes the run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LWF;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Commands;
using Or.Serialization;
using Or.DI;
using Or.UI;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.Battle;

namespace Brirezo.Components
{
    /// <summary>
    /// One instance holds all map, walk, event, fairy and prize-box state. Most methods read
    /// myUnitCellID, m_CellPositions and m_DungeonEnter_cellsList, so they assume MakeMapField has
    /// run, and for walking, an Enter or a restore as well.
    /// </summary>
    public class DungeonMapController : MonoBehaviour
    {
        // 転送専用
        public event System.Action<JsonDictionary> DungeonEnterEvent;
        /// <summary>
        /// Raised from OnBattleStartEffect once the battle transition effect ends, with the latest
        /// Move reply and the per-rarity box counts. BattleEvent only takes the battle path when
        /// this event has a subscriber.
        /// </summary>
        public event System.Action<JsonDictionary, int[]> BattleStartEvent;
        /// <summary>
        /// Raised by DungeonFinish with the Finish reply and the fixed reason string "Finish".
        /// </summary>
        public event System.Action<JsonDictionary, string> DungeonFinishEvent;
        /// <summary>
        /// These three are raised by DungeonEnter when the user's item-type, card or treasure boxes
        /// are over their limits, and the run is not started in those cases.
        /// </summary>
        public event System.Action EnterItemOverEvent;
        public event System.Action EnterUnitOverEvent;
        /// <summary>
        /// The treasure case can be answered through OnTreasureOverRestart, which starts the run
        /// again and skips this check.
        /// </summary>
        public event System.Action EnterTreasureOverEvent;
        /// <summary>
        /// Raised only by RestoreEnter on the non-battle path, after the unit is placed on the
        /// saved cell.
        /// </summary>
        public event System.Action DungeonRestoreEndEvent;
        /// <summary>
        /// Raised from OnPauseGiveUp with the prize box model and the per-rarity counts, while
        /// GiveUpMove waits for PauseOut.
        /// </summary>
        public event System.Action<Brirezo.Models.PrizeBoxes,int[]> GiveUpEvent;
        /// <summary>
        /// FairyStartEvent passes the fairy_type, FairyClickEvent passes m_fairyEndIndex, and
        /// FairyCancelEvent fires on every FairyClose. The new path after a fairy click comes back
        /// in through OnFairyClickMove.
        /// </summary>
        public event System.Action<string> FairyStartEvent;
        public event System.Action<int> FairyClickEvent;
        public event System.Action FairyCancelEvent;
        public event System.Action<int> GlobalItemUesdSetDefconEvent;

        //---------------
        [SerializeField] private MapImageController MapImage_Controller;
        [SerializeField] private RectTransform root_BG;
        /// <summary>
        /// Indexed directly by getBGlayer. setCursor parents the cursor to entry 3, so at least
        /// four layers are required.
        /// </summary>
        [SerializeField] private Transform[] root_BG_LAYERS;
        [SerializeField] private Transform root_SYMBOL_CHARA;
        [SerializeField] private Transform root_MASK;
        [SerializeField] private Transform root_EFFECT_01;
        [SerializeField] private Transform root_EFFECT_02;
        [SerializeField] private Transform root_EFFECT_03;
        [SerializeField] private Transform root_MAPHIT;// mapマスを入れるところ
        /// <summary>
        /// Remembers the last MapHitSetActive value. MapHitDesable hides the hits without clearing
        /// this flag.
        /// </summary>
        private bool m_isMapHitSetActive = false;

        //---------------
        //MapImage_Controller

        public void RootSetActive(bool _isActive)
        {
            root_BG.gameObject.SetActive(_isActive);
        }

        // MapHit の activeセット
        public void MapHitSetActive(bool _isActive)
        {
            root_MAPHIT.gameObject.SetActive(_isActive);
            m_isMapHitSetActive = _isActive;
        }

        public bool isMapHitSetActive()
        {
            return m_isMapHitSetActive;
        }

        // MapHit の desableセット
        public void MapHitDesable()
        {
            root_MAPHIT.gameObject.SetActive(false);
        }

        // BG レイヤー取得
        public Transform getBGlayer(int _id)
        {
            // There is no range check, so _id must be below root_BG_LAYERS.Length.
            return root_BG_LAYERS[_id];
        }

        // BG レイヤー削除
        public void clearBGlayerChild()
        {
            if (root_BG_LAYERS != null)
            {
                // Destroys the children of every layer but keeps the layer transforms. Unity
                // defers Destroy to the end of the frame, so the children still exist for the rest
                // of this frame.
                foreach (Transform item in root_BG_LAYERS)
                {
                    foreach (Transform obj in item)
                    {
                        Destroy(obj.gameObject);
                    }
                }
            }
        }

        public Transform getMasklayer()
        {
            return root_MASK;
        }

        private int STEP_COUNT = 8;

        /// <summary>
        /// Side length of one cell in map units. Cell positions, hit offsets and the walk distance
        /// per cell are all derived from it.
        /// </summary>
        private int CHIP_SIZE = 18;
        public int getChipSize() { return CHIP_SIZE; }
        /// <summary>
        /// MAP_WIDTH and MAP_HEIGHT change only when the map JSON supplies width or height.
        /// ClearDungeonInfo does not reset them, so a map without them keeps the previous size.
        /// </summary>
        private int MAP_WIDTH = 36;// 初期値はワールド
        public int getMapWidth() { return MAP_WIDTH; }
        private int MAP_HEIGHT = 24;// 初期値はワールド
        public int getMapHeight() { return MAP_HEIGHT; }
        

        private int m_dungeonID;
        private int m_floorInder;
        private JsonDictionary m_DungeonInfo = null;
        private JsonCollection m_Info_mask = null;
        private JsonDictionary m_Info_timezone = null;
        private JsonDictionary m_Info_weather = null;
        private JsonDictionary m_Info_defcon = null;
        private bool COMPLETED = false;
        private JsonDictionary m_Info_map = null;
        private JsonCollection m_Map_layers = null;
        private JsonCollection m_Map_objects = null;
        private JsonCollection m_Map_animations = null;
        private JsonCollection m_Map_collisions = null;
        /// <summary>
        /// Clears the previous data, then caches each section present in _Info. Missing sections
        /// stay null, and a null _Info leaves everything cleared. The dungeon id and floor index
        /// stored here are sent later with the Enter command.
        /// </summary>
        public void setDungeonInfo(JsonDictionary _Info, int _dungeon_id = 1101, int _floor_Index = 1)
        {
            ClearDungeonInfo();//いったんクリア

            if (_Info != null)
            {
                m_dungeonID = _dungeon_id;
                m_floorInder = _floor_Index;

                m_DungeonInfo = _Info;

                // m_Info_map is only assigned here and is not reset by ClearDungeonInfo.
                // MakeMapField returns at once while it is null.
                if (m_DungeonInfo.ContainsKey("map"))
                {
                    m_Info_map = (JsonDictionary)m_DungeonInfo["map"];

                    if (m_Info_map.ContainsKey("width")) MAP_WIDTH = (int)m_Info_map["width"];
                    if (m_Info_map.ContainsKey("height")) MAP_HEIGHT = (int)m_Info_map["height"];

                    if (m_Info_map.ContainsKey("layers")) m_Map_layers = (JsonCollection)m_Info_map["layers"];
                    if (m_Info_map.ContainsKey("objects")) m_Map_objects = (JsonCollection)m_Info_map["objects"];
                    if (m_Info_map.ContainsKey("animations")) m_Map_animations = (JsonCollection)m_Info_map["animations"];
                    if (m_Info_map.ContainsKey("collisions")) m_Map_collisions = (JsonCollection)m_Info_map["collisions"];
                }

                if (m_DungeonInfo.ContainsKey("mask")) m_Info_mask = (JsonCollection)m_DungeonInfo["mask"];
                if (m_DungeonInfo.ContainsKey("timezone")) m_Info_timezone = (JsonDictionary)m_DungeonInfo["timezone"];
                if (m_DungeonInfo.ContainsKey("weather"))
                {
                    m_Info_weather = (JsonDictionary)m_DungeonInfo["weather"];
                    // The weather section must contain weather_type. The weather is applied right
                    // away instead of being kept for MakeMapField.
                    SetWeatherEffect((string)m_Info_weather["weather_type"]);
                }
                
                if (m_DungeonInfo.ContainsKey("step_count")) STEP_COUNT = (int)m_DungeonInfo["step_count"];
                if (m_DungeonInfo.ContainsKey("completed")) COMPLETED = (bool)m_DungeonInfo["completed"];
            }
        }

        /// <summary>
        /// Resets every cached section except m_Info_map, m_Info_defcon and the map size, and sets
        /// STEP_COUNT to 0 and COMPLETED to false.
        /// </summary>
        private void ClearDungeonInfo()
        {
            m_DungeonInfo = null;

            m_Map_layers = null;
            m_Map_objects = null;
            m_Map_animations = null;
            m_Map_collisions = null;

            m_Info_mask = null;
            m_Info_timezone = null;
            m_Info_weather = null;

            STEP_COUNT = 0;
            COMPLETED = false;
        }

        //--------------

        [SerializeField] private GameObject symbolchipRootObj;
        private GameObject[] symbolchipRootObjs = null;

        // chipObjsのルートにぶら下げるオブジェクト
        public void makeChipRootObjs()
        {
            clearChipRoot();

            symbolchipRootObjs = new GameObject[MAP_HEIGHT];
            for (int i = 0; i < MAP_HEIGHT; i++)
            {
                symbolchipRootObjs[i] = Instantiate(symbolchipRootObj);
                symbolchipRootObjs[i].transform.SetParent(root_SYMBOL_CHARA);
                symbolchipRootObjs[i].name = "chipRoot_" + i.ToString();

                RectTransform chipRootRect = symbolchipRootObjs[i].GetComponentInChildren<RectTransform>();
                // Zeroing the anchored position puts every row holder at the same origin, so
                // children are placed purely by their cell coordinates.
                chipRootRect.anchoredPosition3D = Vector3.zero;
            }
        }

        // clear
        private void clearChipRoot()
        {
            // Destroying a row holder in Unity also destroys the unit, symbols and effects
            // parented under it.
            if (symbolchipRootObjs != null)
            {
                foreach (GameObject item in symbolchipRootObjs)
                {
                    Destroy(item);
                }

                symbolchipRootObjs = null;
            }
        }

        // マスに設置する為の座標取得
        public Transform getChipRoot(int _line)
        {
            // There is no range check, so _line must be a row from 0 to MAP_HEIGHT - 1.
            return symbolchipRootObjs[_line].transform;
        }

        //---------------

        private Vector2[] m_CellPositions = null;
        private Vector2[] m_CellOffset = null;
        private void setCellPositions()
        {
            if (m_CellOffset != null) m_CellOffset = null;
            m_CellOffset = new Vector2[getMapWidth() * getMapHeight()];

            if (m_CellPositions != null) m_CellPositions = null;
            m_CellPositions = new Vector2[getMapWidth() * getMapHeight()];

            int id = 0;

            for (int line = 0; line < getMapHeight(); line++)
            {
                for (int col = 0; col < getMapWidth(); col++)
                {
                    m_CellPositions[id] = new Vector2(col * getChipSize() - (getChipSize() / 2), -(line * getChipSize() - getChipSize()));
                    m_CellOffset[id] = new Vector2(col, line);
                    id++;
                }
            }
        }

        // ライン判定
        private int getLine(int _cellID)
        {
            // Scans every row and keeps the one whose range [width*line, width*(line+1)) contains
            // the id, which equals _cellID / width for ids on the map. With width 36, cell 110
            // falls in [108, 144) and gives row 3. An id off the map matches no row and returns 0.
            int _line = 0;
            for (int line = 0; line < getMapHeight(); line++)
            {
                if (_cellID >= getMapWidth() * line && _cellID < getMapWidth() * (line + 1)) _line = line;
            }

            return _line;
        }

        [SerializeField] private Or.UI.CameraScaler camera_scaler;// ズーム値
        private const float DEFAULT_CAMERA_SIZE = 297.0f;//通常サイズ
        private const float SCALEUP_CAMERA_SIZE = 224.0f;//拡大時
        private const float CAMERA_Z = -500.0f;//カメラ高さ
        /// <summary>
        /// Shrinks the camera size by 10 percent and rounds up, so 297 becomes ceil(267.3) = 268.
        /// Repeated calls keep shrinking it.
        /// </summary>
        public void Zoom()
        {
            float zoomrate = 0.9f;
            float _size = Mathf.Ceil(camera_scaler.size * zoomrate);
            zoom = _size;
        }

        public void ZoomReset()
        {
            zoom = DEFAULT_CAMERA_SIZE;
        }

        /// <summary>
        /// Reads and writes the CameraScaler size directly, with no lower or upper bound.
        /// </summary>
        public float zoom
        {
            get { return camera_scaler.size; }
            set { camera_scaler.size = value; }
        }

        public void setDungeonSelectMode()
        {
            root_BG.anchoredPosition3D = new Vector3(160, -108, 0);// 画面内中央
            zoom = DEFAULT_CAMERA_SIZE;
        }

        public void setDungeonQuestMode()
        {
            // 位置調整する
            root_BG.anchoredPosition3D = new Vector3(208, -81, 0);// 画面内中央
            zoom = SCALEUP_CAMERA_SIZE;
        }

        /// <summary>
        /// Builds the map visuals from the cached info. With _isRefresh false it first rebuilds the
        /// BG, mask and selection-mask textures. With true it keeps the textures and only rebuilds
        /// cell coordinates, the player unit, symbols and clickable cells. The row holders from
        /// makeChipRootObjs must already exist.
        /// </summary>
        public void MakeMapField(bool _isRefresh = false)
        {
            // マップ情報をもとにダンジョン画像作成

            // -- レイヤ情報を格納
            if (m_Info_map == null) return;

            if (!_isRefresh)
            {
                List<JsonCollection> _layers = null;
                if (m_Map_layers != null)
                {
                    List<JsonCollection> layerslist = new List<JsonCollection>();
                    foreach (JsonObject layerlist in m_Map_layers)
                    {
                        JsonCollection layerJson = (JsonCollection)layerlist;
                        layerslist.Add(layerJson);
                    }

                    // A layers array that is present but empty stops the whole build, including
                    // the unit, symbols and hits. A missing layers array only skips the BG
                    // texture.
                    if (layerslist.Count <= 0) return;

                    _layers = new List<JsonCollection>();
                    foreach (JsonCollection layerlist in layerslist)
                    {
                        _layers.Add(layerlist);
                    }
                }

                // BG作成
                if (_layers != null)
                {
                    MapImage_Controller.MakeBgTexture(_layers);
                }

                // Mask作成
                if (m_Info_mask != null)
                {
                    MapImage_Controller.MakeMaskTexture(m_Info_mask, m_dungeonID);
                }

                // SelectMask作成
                MapImage_Controller.MakeSelectMaskTexture(m_Map_collisions);
            }


            // セルの中央座標
            setCellPositions();

            // MyUnit作成
            MakeMyUnit();

            // symbol生成
            SetSymbols();

            // dungeonhit生成
            setDungeonMapHit();

            //--------------
        }

        [SerializeField] private GameObject DungeonUnitObj;
        /// <summary>
        /// The cell id the player unit stands on. It changes when the unit is placed by id or when
        /// a walk reaches its target, not during the steps of a walk.
        /// </summary>
        private int myUnitCellID = 0;

        // ユニットクラス生成
        public GameObject MakeUnit(string _imageName)
        {
            // Every unit starts under row 0 at the origin. Callers then move it to its real cell
            // and row, as MakeMyUnit does through setMyUnitPosition_forID.
            GameObject _obj = Instantiate(DungeonUnitObj);
            _obj.transform.SetParent(symbolchipRootObjs[0].transform);
            _obj.name = "unit_" + _imageName;

            RectTransform _chipRootRect = _obj.GetComponentInChildren<RectTransform>();
            _chipRootRect.anchoredPosition3D = Vector3.zero;

            DungeonUnit _unit = _obj.GetComponent<DungeonUnit>();
            _unit.Init(_imageName);

            return _obj;
        }

        private GameObject m_MyUnit = null;
        private GameObject m_buff_various_effect = null;
        /// <summary>
        /// Replaces any existing player unit and reapplies the stored alpha, so a hidden unit stays
        /// hidden. It places the unit on cell 0 and re-creates the buff effect if the user status
        /// asks for it. m_CellPositions must already be filled.
        /// </summary>
        public void MakeMyUnit()
        {
            if (m_MyUnit != null)
            {
                Destroy(m_MyUnit);
                m_MyUnit = null;

                // The buff effect is a child of the old unit, so it is dropped together with the
                // unit.
                if (m_buff_various_effect != null)
                {
                    Destroy(m_buff_various_effect);
                    m_buff_various_effect = null;
                }
            }

            m_MyUnit = MakeUnit("player");
            m_MyUnit.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, m_MyunitAlpha);
            setMyUnitPosition_forID(0);

            setVariousEffect();
        }

        /// <summary>
        /// Kept separately so that MakeMyUnit can reapply the visibility to a newly created unit.
        /// </summary>
        private float m_MyunitAlpha = 1f;
        public void setMyUnitHide(bool ishide)
        {
            if (ishide)
            {
                m_MyunitAlpha = 0f;

                if(m_buff_various_effect != null)
                {
                    m_buff_various_effect.SetActive(false);
                }
            }
            else
            {
                m_MyunitAlpha = 1f;

                if(m_buff_various_effect != null)
                {
                    m_buff_various_effect.SetActive(true);
                }
            }

            if (m_MyUnit != null)
            {
                m_MyUnit.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, m_MyunitAlpha);
            }
        }
        /// <summary>
        /// Written to Time.timeScale on enter, restore, battle resume, finish and fairy click. That
        /// scale affects the Time.deltaTime used by the walk.
        /// </summary>
        private float DUNGEON_GAME_SPEED = 1f;// 1.0 倍速
        /// <summary>
        /// Each walk step moves WALK_SPEED * m_walk_speed_rate units once WALK_INTERVAL seconds
        /// have built up. At the default rate a step is 3 units, so one 18-unit cell needs 6 steps
        /// and at least 0.18 seconds.
        /// </summary>
        private float WALK_SPEED = 3;
        private float m_walk_speed_rate = 1f;
        private float WALK_SPEED_RATE = 1f;
        /// <summary>
        /// While a fairy is active the rate becomes 1 * 0.1, so a step is 0.3 units and a cell
        /// needs 60 steps. OnFairyClickEvent sets the rate to 0 to freeze the walk.
        /// </summary>
        private float WALK_SPEED_RATE_FAIRY_ENABLED = 0.1f;
        private float WALK_INTERVAL = 0.03f;

        // スタート位置を設定する
        private void setMyUnitStartPoint()
        {
            // A camp symbol takes priority over the start symbol. With neither, the unit stays
            // where MakeMyUnit put it, on cell 0.
            if (campSymbol != null)
            {
                // キャンプあり
                setMyUnitPosition_forID(campSymbol.getCellID());
            }
            else if (startSymbol != null)
            {
                // まっすぐ歩いてくる
                setMyUnitPosition_forID(startSymbol.getCellID());
            }
            else
            {

            }
        }

        /// <summary>
        /// Mirrors the user's dungeon_various_buff flag. When the flag is on and no effect exists,
        /// it creates the looping buff effect on the player unit. When the flag is off, it destroys
        /// the effect. It is also called after each Enter and Move reply, so the effect follows
        /// status changes during a run.
        /// </summary>
        public void setVariousEffect()
        {
            Brirezo.Core.Engine engine = Or.DI.Container.Get<Brirezo.Core.Engine>();
            UserStatus user_status = engine.user.status;

            if (user_status.dungeon_various_buff)
            {
                // effect ON
                if (m_buff_various_effect == null)
                {
                    // EffectLwfInit parents this effect to m_MyUnit and stores it in
                    // m_buff_various_effect, so m_MyUnit must exist at this point.
                    EffectLwfInit("sp_dungeon_add_loop","buff_various_effect",null,OnVariousEffect);
                }
                
            }
            else
            {
                // effect OFF
                if (m_buff_various_effect != null)
                {
                    Destroy(m_buff_various_effect);
                    m_buff_various_effect = null;
                }

            }
        }

        private void OnVariousEffect()// buff_various_effect 用
        {

        }

        // プレイヤー移動　ガチャ
        public void setMyUnitPosition_forID(int _id)
        {
            // Snaps the unit onto a cell: it sets myUnitCellID, moves the unit to the stored cell
            // position and reparents it to the holder of that cell's row. m_CellPositions is
            // indexed without a check, so _id must be a valid cell id.
            if (m_MyUnit == null) return;

            myUnitCellID = _id;
            RectTransform _myRectTransform = m_MyUnit.GetComponentInChildren<RectTransform>();
            _myRectTransform.anchoredPosition3D = new Vector3(m_CellPositions[_id].x, m_CellPositions[_id].y, 0);

            // オフセット座標はままつくれないしCellIDから判定できる
            _myRectTransform.transform.SetParent(symbolchipRootObjs[getLine(_id)].transform);
        }

        // プレイヤー移動 歩き
        public void setMyUnitPosition(Vector2 _pos)
        {
            // Moves the unit to any position without changing myUnitCellID or its row holder. The
            // walk uses this for its in-between steps.
            if (m_MyUnit == null) return;

            RectTransform _myRectTransform = m_MyUnit.GetComponentInChildren<RectTransform>();
            _myRectTransform.anchoredPosition3D = new Vector3(_pos.x, _pos.y, 0);
        }

        // プレイヤーモーションの変更
        private void MyUnitSetMotion(DungeonUnit.AnimationPaterns _motion)
        {
            if (m_MyUnit == null) return;

            DungeonUnit _mUnit = m_MyUnit.GetComponent<DungeonUnit>();

            _mUnit.setMotion(_motion);
            _mUnit.AnimationWalkingInit();
        }

        private bool m_isMoveWalk = false;
        /// <summary>
        /// Starts the walk coroutine by name so that StopCoroutine can cancel a walk already
        /// running. Only one UnitMoveWalk runs at a time.
        /// </summary>
        private void UnitMoveWalkInit(int _EndCellID)
        {
            m_isMoveWalk = true;
            StopCoroutine("UnitMoveWalk");
            StartCoroutine("UnitMoveWalk", _EndCellID);
        }

        /// <summary>
        /// Moves the unit from its current cell toward _EndCellID in fixed steps on both axes at
        /// once, clamping each axis at the target. The vertical animation is set after the
        /// horizontal one, so any move with a vertical part shows the up or down walk. When both
        /// axes stop, it records the new cell and finalizes. The loop ends once finalize clears
        /// m_isMoveWalk.
        /// </summary>
        private IEnumerator UnitMoveWalk(int _EndCellID)
        {
            //  移動
            if (_EndCellID == myUnitCellID)
            {
                // A zero-length walk finalizes at once and turns the unit to face down.
                UnitMoveWalkFinalize(true);
                yield break;
            }

            int StartPointCellID = myUnitCellID;

            Vector2 start_pos = m_CellPositions[StartPointCellID];
            Vector2 end_pos = m_CellPositions[_EndCellID];

            float myposX = start_pos.x;
            float myposY = start_pos.y;

            MOVING_TYPES horizontal_movetype = MOVING_TYPES.STOP;
            MOVING_TYPES vertical_movetype = MOVING_TYPES.STOP;

            if (start_pos.x < end_pos.x)
            {
                // East
                horizontal_movetype = MOVING_TYPES.RIGHT;
                MyUnitSetMotion(DungeonUnit.AnimationPaterns.RIGHT_WALK);
            }
            else if (start_pos.x > end_pos.x)
            {
                // West
                horizontal_movetype = MOVING_TYPES.LEFT;
                MyUnitSetMotion(DungeonUnit.AnimationPaterns.LEFT_WALK);
            }
            else
            {
                horizontal_movetype = MOVING_TYPES.STOP;
            }


            // Cell y values fall as the row number grows, so a smaller target y means moving down
            // the map.
            if (start_pos.y > end_pos.y)
            {
                // South
                vertical_movetype = MOVING_TYPES.DOWN;
                MyUnitSetMotion(DungeonUnit.AnimationPaterns.DOWN_WALK);
            }
            else if (start_pos.y < end_pos.y)
            {
                // North
                vertical_movetype = MOVING_TYPES.UP;
                MyUnitSetMotion(DungeonUnit.AnimationPaterns.UP_WALK);
            }
            else
            {
                vertical_movetype = MOVING_TYPES.STOP;
            }


            float walk_interval_timer = 0;
            while (m_isMoveWalk)
            {
                // The timer resets to 0 instead of subtracting WALK_INTERVAL. Leftover time is
                // dropped, so there is at most one step per interval and one per frame.
                walk_interval_timer += Time.deltaTime;
                if (walk_interval_timer >= WALK_INTERVAL)
                {
                    walk_interval_timer = 0;

                    switch (vertical_movetype)
                    {
                        case MOVING_TYPES.DOWN:
                            myposY -= (WALK_SPEED * m_walk_speed_rate);
                            if (myposY <= end_pos.y)
                            {
                                myposY = end_pos.y;
                                vertical_movetype = MOVING_TYPES.STOP;
                            }
                            break;
                        case MOVING_TYPES.UP:
                            myposY += (WALK_SPEED * m_walk_speed_rate);
                            if (myposY >= end_pos.y)
                            {
                                myposY = end_pos.y;
                                vertical_movetype = MOVING_TYPES.STOP;
                            }
                            break;
                    }

                    switch (horizontal_movetype)
                    {
                        case MOVING_TYPES.RIGHT:
                            myposX += (WALK_SPEED * m_walk_speed_rate);
                            if (myposX >= end_pos.x)
                            {
                                myposX = end_pos.x;
                                horizontal_movetype = MOVING_TYPES.STOP;
                            }
                            break;
                        case MOVING_TYPES.LEFT:
                            myposX -= (WALK_SPEED * m_walk_speed_rate);
                            if (myposX <= end_pos.x)
                            {
                                myposX = end_pos.x;
                                horizontal_movetype = MOVING_TYPES.STOP;
                            }
                            break;
                    }

                    setMyUnitPosition(new Vector2(myposX, myposY));
                }

                // Checked every frame. myUnitCellID changes only here, on arrival, so code that
                // reads it during the walk still sees the start cell.
                if (vertical_movetype == MOVING_TYPES.STOP && horizontal_movetype == MOVING_TYPES.STOP)
                {
                    myUnitCellID = _EndCellID;
                    UnitMoveWalkFinalize();
                }

                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Ends a walk by clearing m_isMoveWalk and snapping the unit to the exact cell, so stepped
        /// float positions cannot drift. It then reveals the mask around the cell's column and row.
        /// While a run is active it starts OnNextWalk to decide the next step.
        /// </summary>
        private void UnitMoveWalkFinalize(bool _isMyUnitFront = false)// 歩数が短い場合 _isMyUnitFront

        {
            m_isMoveWalk = false;
            if (_isMyUnitFront)
            {
                //正面をMyUnitは向けておくよ
                MyUnitSetMotion(DungeonUnit.AnimationPaterns.DOWN_WALK);
            }
            setMyUnitPosition_forID(myUnitCellID);// 少数となりずれていくことを防ぐために、強制的に座標を報告
                                                  // マスク用テクスチャを更新
            MapImage_Controller.RedrawMaskTexture((int)m_CellOffset[myUnitCellID].x, (int)m_CellOffset[myUnitCellID].y);

            if (m_isDungeonEnterMoving) StartCoroutine(OnNextWalk());
        }

        /// <summary>
        /// Computes the neighbouring cell in one direction and walks there, and it ignores the
        /// request while a walk runs. Horizontal moves are blocked at row edges: with width 36,
        /// cell 35 going right gives 36 % 36 = 0 and stays. Vertical moves subtract or add the
        /// width and stay put if the result leaves the grid.
        /// </summary>
        private void UnitMove(MOVE_WAY_TYPES _WayType = MOVE_WAY_TYPES.STOP)// 移動なしの場合は勝手に止まる
        {
            // もし移動中だったらなにもしない
            if (m_isMoveWalk) return;


            int MakeCellID = myUnitCellID;

            // 移動先セルIDを求める
            switch (_WayType)
            {
                case MOVE_WAY_TYPES.RIGHT:// 右の壁に来た場合移動なしにする
                    if ((MakeCellID + 1) % getMapWidth() == 0)
                    {
                        //移動なし
                    }
                    else
                    {
                        MakeCellID += 1;
                    }
                    break;
                case MOVE_WAY_TYPES.LEFT:// 左の壁に来た場合移動なしにする
                    if (MakeCellID % getMapWidth() == 0)
                    {
                        //移動なし
                    }
                    else
                    {
                        if (MakeCellID > 0) MakeCellID -= 1;
                    }
                    break;
            }


            switch (_WayType)
            {
                case MOVE_WAY_TYPES.UP:
                    MakeCellID -= getMapWidth();
                    if (MakeCellID < 0)
                    {
                        // 移動なし
                        MakeCellID = myUnitCellID;
                    }
                    break;
                case MOVE_WAY_TYPES.DOWN:
                    MakeCellID += getMapWidth();
                    if (MakeCellID >= getMapHeight() * getMapWidth())
                    {
                        // 移動なし
                        MakeCellID = myUnitCellID;
                    }
                    break;
            }

            // 移動可能判定　移動先と移動元isShowに差分があるか？
            if (MakeCellID != myUnitCellID)
            {
                UnitMoveWalkInit(MakeCellID);
            }
        }

        /// <summary>
        /// Classifies a target by its id difference from the current cell: -1 is LEFT, +1 is RIGHT,
        /// anything smaller is UP and anything larger is DOWN. With width 36 and the unit on 40, a
        /// target of 4 is UP and 76 is DOWN. It does not check that the target is really adjacent.
        /// </summary>
        private MOVE_WAY_TYPES getMoveWayType(int _endpos)
        {
            int startpos = myUnitCellID;

            if (_endpos == startpos) return MOVE_WAY_TYPES.STOP;//移動無し。止まる

            if (_endpos == startpos - 1) return MOVE_WAY_TYPES.LEFT;//左
            if (_endpos == startpos + 1) return MOVE_WAY_TYPES.RIGHT;//右

            if (_endpos < startpos - 1) return MOVE_WAY_TYPES.UP;//上
            if (_endpos > startpos + 1) return MOVE_WAY_TYPES.DOWN;//下

            return MOVE_WAY_TYPES.STOP;//移動無し。止まる
        }

        /// <summary>
        /// Indexed by the SymbolTypes value, so the prefabs must be ordered camp, start,
        /// openeddoor, door, flag1, flag2.
        /// </summary>
        [SerializeField] private GameObject[] SymbolObjs;
        /// <summary>
        /// The direction asked of UnitMove. MOVING_TYPES below is the separate per-axis state
        /// inside a walk.
        /// </summary>
        private enum MOVE_WAY_TYPES// 上下左右
        {
            STOP,//移動しない
            RIGHT,
            LEFT,
            DOWN,
            UP,
        }

        private enum MOVING_TYPES// 上下左右
        {
            STOP,//移動しない
            RIGHT,
            LEFT,
            DOWN,
            UP,
        }

        /// <summary>
        /// none is the fallback for unknown strings, and MakeSymbol rejects it and anything above
        /// it.
        /// </summary>
        public enum SymbolTypes
        {
            camp,
            start,
            openeddoor,
            door,
            flag1,
            flag2,
            none,
        }

        /// <summary>
        /// Maps the JSON symbol string to the enum. The JSON uses opened_door with an underscore,
        /// and any other string, including the empty default, gives none.
        /// </summary>
        public SymbolTypes getSymbolTypes(string _type = "")
        {
            switch (_type)
            {
                case "camp":
                    return SymbolTypes.camp;
                case "start":
                    return SymbolTypes.start;
                case "opened_door":
                    return SymbolTypes.openeddoor;
                case "door":
                    return SymbolTypes.door;
                case "flag1":
                    return SymbolTypes.flag1;
                case "flag2":
                    return SymbolTypes.flag2;
            }
            return SymbolTypes.none;
        }

        /// <summary>
        /// Creates a symbol prefab on a cell and ignores strings that map to none. The object is
        /// parented to row 0, positioned from m_CellPositions, then moved to its row's holder and
        /// recorded in DungeonSymbols. Start and camp symbols are remembered for
        /// setMyUnitStartPoint, and the flags placed when a run starts are stored the same way.
        /// </summary>
        public void MakeSymbol(string _type, int _cellID = 0)
        {
            int symbol = (int)getSymbolTypes(_type);

            if (symbol >= (int)SymbolTypes.none) return;
                GameObject _obj = Instantiate(SymbolObjs[(int)symbol]);
                _obj.transform.SetParent(symbolchipRootObjs[0].transform);
                _obj.name = "symbol" + _type.ToString();
                RectTransform chipRootRect = _obj.GetComponentInChildren<RectTransform>();
                chipRootRect.anchoredPosition3D = new Vector3(m_CellPositions[_cellID].x, m_CellPositions[_cellID].y, 0);
                _obj.transform.SetParent(symbolchipRootObjs[getLine(_cellID)].transform);

                DungeonSymbol _component = _obj.GetComponent<DungeonSymbol>();
                _component.Init(_type, _cellID);
                if (_type == "start") startSymbol = _component;
                if (_type == "camp") campSymbol = _component;
                DungeonSymbols.Add(_obj);
        }

        private DungeonSymbol startSymbol = null;
        private DungeonSymbol campSymbol = null;
        private DungeonSymbol flagSymbol = null;
        /// <summary>
        /// Holds every symbol made by MakeSymbol, walk flags included. SymbolClear destroys them
        /// all and starts a new list.
        /// </summary>
        private List<GameObject> DungeonSymbols = new List<GameObject>();

        private void SymbolClear()
        {
            startSymbol = null;
            campSymbol = null;

            if (DungeonSymbols != null)
            {
                foreach (GameObject _obj in DungeonSymbols)
                {
                    Destroy(_obj);
                }
                DungeonSymbols = null;
            }

            DungeonSymbols = new List<GameObject>();
        }

        /// <summary>
        /// Runs only when the map has an objects array. It clears the old symbols and creates one
        /// for each entry with a non-empty symbol string, using cell 0 when cell_id is absent. It
        /// then places the player on the camp or start cell.
        /// </summary>
        public void SetSymbols()
        {
            if (m_Map_objects != null)
            {
                SymbolClear();

                foreach (JsonObject _objJson in m_Map_objects)
                {
                    JsonDictionary _obj = (JsonDictionary)_objJson;

                    int cell_id = 0;
                    string symbol = string.Empty;
                    string object_type = string.Empty;

                    if (_obj.ContainsKey("cell_id")) cell_id = (int)_obj["cell_id"];
                    if (_obj.ContainsKey("symbol")) symbol = (string)_obj["symbol"];
                    if (_obj.ContainsKey("object_type")) object_type = (string)_obj["object_type"];

                    if (!string.IsNullOrEmpty(symbol))
                    {
                        MakeSymbol(symbol, cell_id);
                    }
                }

                setMyUnitStartPoint();
            }
        }
        //---------------------------

        [SerializeField] private GameObject DungeonMapHitObj;
        [SerializeField] private GameObject selectedCursorObj;
        private GameObject m_cursor_obj = null;

        private int m_selectedCellID = 0;
        /// <summary>
        /// Every clickable cell forwards its click here, and setCursor handles selection and the
        /// enter popup.
        /// </summary>
        private void OnclickDungeonMapHit(DungeonMapHit _d)
        {
            setCursor(_d.cellID);
        }

        /// <summary>
        /// Creates one clickable cell under root_MAPHIT, shifted one chip right and one and a half
        /// chips down from the cell position, which is 18 and 27 units with the default size. Its
        /// click is wired to OnclickDungeonMapHit.
        /// </summary>
        private void MakeDungeonMapHit(int _CellID)
        {
            GameObject _obj = Instantiate(DungeonMapHitObj);
            _obj.name = "hit_" + _CellID.ToString();

            // _objはparent親が書き換わる。を防ぐ
            RectTransform _rect = _obj.GetComponentInChildren<RectTransform>();
            _rect.transform.SetParent(root_MAPHIT.transform);
            _rect.anchoredPosition3D = new Vector3(m_CellPositions[_CellID].x + getChipSize(), m_CellPositions[_CellID].y - (getChipSize() + (getChipSize() / 2)), 0);

            // コンポーネント登録する
            DungeonMapHit _hit = _obj.GetComponent<DungeonMapHit>();
            _hit.cellID = _CellID;
            _hit.ClickEvent += OnclickDungeonMapHit;
        }

        /// <summary>
        /// Rebuilds the clickable cells from the collisions array, taking each entry's position as
        /// the cell id. Only cells whose entry is false get a hit object, and without collisions
        /// data none are made.
        /// </summary>
        public void setDungeonMapHit()
        {
            // クリア
            clearDungeonMapHit();
            // 生成
            if (m_Map_collisions != null)
            {
                int id = 0;
                foreach (JsonObject _isColisional in m_Map_collisions)
                {
                    bool iscolision = (bool)_isColisional;
                    if (!iscolision)
                    {
                        MakeDungeonMapHit(id);
                    }
                    id++;
                }
            }
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so the old hits remain children until then.
        /// </summary>
        public void clearDungeonMapHit()
        {
            foreach (Transform childObj in root_MAPHIT)
            {
                Destroy(childObj.gameObject);
            }
        }

        /// <summary>
        /// Selects a cell. It clears the treasure-over confirmation and ignores the unit's own cell
        /// unless wander mode is on. It replaces any previous cursor, stores the cell in
        /// m_selectedCellID and opens the enter popup at the cell's (col, line) offset.
        /// </summary>
        private void setCursor(int _CellID)
        {
            m_TreasureOveredStart = false;

            // 同じならカーソルを表示するだけ
            if (!m_IsWonder)
            {
                if (_CellID == myUnitCellID) return;
            }
            

            // 前の奴は消そう
            if (m_cursor_obj != null)
            {
                Destroy(m_cursor_obj);
                m_cursor_obj = null;
            }

            m_cursor_obj = Instantiate(selectedCursorObj);
            m_cursor_obj.name = "selectedCursor_" + _CellID.ToString();
            // Starts a fade-out so the cursor stays hidden while the popup is open. NextWalk fades
            // it in once walking starts.
            CursorSetActive(false);// 消しとくよ

            // _objはparent親が書き換わる。を防ぐ
            RectTransform _rect = m_cursor_obj.GetComponentInChildren<RectTransform>();
            // The cursor sits in BG layer 3, offset 4 right and 12 down from the cell position.
            _rect.transform.SetParent(root_BG_LAYERS[3]);
            _rect.anchoredPosition3D = new Vector3(m_CellPositions[_CellID].x + 4, m_CellPositions[_CellID].y - 12, 0);

            m_selectedCellID = _CellID;

            DungeonEnterButtonPopupOpen(m_CellOffset[_CellID]);
        }

        /// <summary>
        /// Does nothing without a cursor. Otherwise it restarts the fade by name, so a new request
        /// cancels one in progress.
        /// </summary>
        public void CursorSetActive(bool _isActive)
        {
            if (m_cursor_obj == null) return; // カーソルがない場合なにもしない

            StopCoroutine("CursorEnableAnimation");
            StartCoroutine("CursorEnableAnimation", _isActive);
        }

        /// <summary>
        /// Fades per frame, not per second. Fading in adds 0.04, so going from 0 to 1 takes 25
        /// frames. Fading out subtracts 0.08, so going from 1 to 0 takes 13 frames. The fade starts
        /// from the sprite's current alpha.
        /// </summary>
        private IEnumerator CursorEnableAnimation(bool _isActive)
        {
            bool isAnimation = true;
            SpriteRenderer _spr = m_cursor_obj.GetComponent<SpriteRenderer>();
            float alpha = _spr.color.a;

            while (isAnimation)
            {
                if (_isActive)
                {
                    alpha += 0.04f;
                    if (alpha >= 1)
                    {
                        alpha = 1;
                        isAnimation = false;
                    }
                }
                else
                {
                    alpha -= 0.08f;
                    if (alpha <= 0)
                    {
                        alpha = 0;
                        isAnimation = false;
                    }
                }

                _spr.color = new Color(1, 1, 1, alpha);

                yield return null;
            }
            yield break;
        }

        //-------------------

        //ダンジョン入る。探索ポップアップ
        [SerializeField] private DungeonEnterButton EnterPopup;
        /// <summary>
        /// Makes sure SetUp runs and the EnterEvent handler is added only once, however often
        /// EntenPopupSetUp is called.
        /// </summary>
        private bool isDungeonEnterButtonSetUp = false;
        
        /// <summary>
        /// Deck index sent with the Enter command.
        /// </summary>
        private int m_DeckIndex = 0;
        /// <summary>
        /// Wander mode, taken from the user's walk mode setting. It allows selecting the unit's own
        /// cell, uses flag2 instead of flag1 and is passed to the Enter command.
        /// </summary>
        private bool m_IsWonder = false;

        /// <summary>
        /// True from the start of a run until AddEnterIndex passes the last entry or
        /// IsDungeonEnterMovingCancel clears it. While it is set, UnitMoveWalkFinalize chains into
        /// OnNextWalk and DungeonEnter refuses a new run.
        /// </summary>
        private bool m_isDungeonEnterMoving = false;// 動いてる
        /// <summary>
        /// Index into m_DungeonEnter_cellsList of the entry being walked to or processed. It is
        /// also sent with the Move command.
        /// </summary>
        private int m_EnterIndex = 0;
        
        public void EntenPopupSetUp()
        {
            if (!isDungeonEnterButtonSetUp)
            {
                EnterPopup.SetUp();
                EnterPopup.EnterEvent += OnDungeonPopupEnter;
                isDungeonEnterButtonSetUp = true;
            }
        }

        /// <summary>
        /// Hides the clickable cells and the selection mask while the popup is open, so no other
        /// cell can be picked. MapHitDesable leaves m_isMapHitSetActive set, so the cancel branch
        /// of OnDungeonPopupEnter can tell the hits should come back.
        /// </summary>
        private void DungeonEnterButtonPopupOpen(Vector2 _offset)
        {
            if(isMapHitSetActive())
            {
                MapHitDesable();// 同じとこに入れない様に（イベント終わったら戻す）
                MapImage_Controller.SelectMaskSetActive(false);
            }

            EnterPopup.OpenPopup(_offset);
        }

        /// <summary>
        /// Closes the popup. On confirm it starts a run toward the selected cell; on cancel it
        /// restores the hits and the selection mask if they were active before.
        /// </summary>
        public void OnDungeonPopupEnter(bool _isEnter)
        {
            EnterPopup.ClosePopup();

            if (_isEnter)
            {
                StartCoroutine(DungeonEnter(m_selectedCellID));
            }
            else
            {
                if (isMapHitSetActive())
                {
                    MapHitSetActive(true);
                    MapImage_Controller.SelectMaskSetActive(true);
                }
            }
        }

        public int getDeckIndex()
        {
            return m_DeckIndex;
        }

        public void setDeckIndex(int _DeckIndex)
        {
            m_DeckIndex = _DeckIndex;
        }

        public void setIsWonder()
        {
            Brirezo.Services.UserSettingsService userSettingsServices = Or.DI.Container.Get<UserSettingsService>();
            int walkMode = userSettingsServices.DungeonWalkMode;

            // A walk mode of 0 means normal mode, and any other value turns wander mode on.
            if (walkMode == 0) m_IsWonder = false;
            else m_IsWonder = true;
        }

        /// <summary>
        /// Stops the chain from UnitMoveWalkFinalize into OnNextWalk. A walk already under way
        /// still finishes its current cell.
        /// </summary>
        public void IsDungeonEnterMovingCancel()
        {
            m_isDungeonEnterMoving = false;
        }

        // ダンジョン進行開始
        private IEnumerator DungeonEnter(int _endCellID)
        {
            // カーソル反応範囲外
            if (!m_IsWonder)
            {
                // Guards are checked in order before any server call: same cell outside wander
                // mode, a run already active, an over-full card box, any over-full item-type box,
                // then an over-full treasure box unless it was already confirmed. Each failing
                // guard ends the coroutine, and the box guards raise their event first.
                if (myUnitCellID == _endCellID) yield break;
            }
            

            // 移動中入りなおし禁止
            if (m_isDungeonEnterMoving) yield break;


            // 初回移動
            Engine engine = Container.Get<Brirezo.Core.Engine>();
            UserStatus user_status = engine.user.status;

            // カードボックスが上限を超えていたら、ここでメッセージ出して止める
            if (user_status.isOverCardBox)
            {
                OnEnterUnitOver();
                yield break;
            }

            // アイテムボックスが上限を超えてたら、ここでメッセージ出して止める
            if (   user_status.isOverItemBox
                || user_status.isOverRuneBox
                || user_status.isOverExpanderBox
                || user_status.isOverAccessoryBox
                || user_status.isOverArmorBox
                || user_status.isOverWeaponBox
                || user_status.isOverCostumeBox
               )
            {
                OnEnterItemOver();
                yield break;
            }

            // 宝箱が上限を超えてたら
            if (!m_TreasureOveredStart)
            {
                // setCursor clears m_TreasureOveredStart, so a confirmation only covers the retry
                // on the same selection.
                if (user_status.is_over_treasure_box)
                {
                    OnEnterTreasureOver();
                    yield break;
                }
            }


            // フラグ旗を立てる
            if (m_IsWonder)
            {
                MakeSymbol("flag2", _endCellID);
            }
            else
            {
                MakeSymbol("flag1", _endCellID);
            }

            // マスク用テクスチャ更新
            MapImage_Controller.RedrawMaskTexture((int)m_CellOffset[myUnitCellID].x, (int)m_CellOffset[myUnitCellID].y);
            
            // Set before the Enter call, so a second confirm during the request is rejected by the
            // guard above.
            m_isDungeonEnterMoving = true;

            // ゲーム速度変更
            Time.timeScale = DUNGEON_GAME_SPEED;
            // Resets the per-rarity box counts to zero for the new run.
            PrizeBoxInitialize();

            // 開始通信
            RpcService.Response response = engine.rpc.ObtainResponse();
            // Sends the dungeon id, floor index, current cell, target cell, deck index and wander
            // flag. The reply's cells array becomes the walk path.
            yield return engine.rpc.CallWait(Commands.Dungeon.Enter(m_dungeonID, m_floorInder, myUnitCellID, _endCellID, m_DeckIndex, m_IsWonder), response);
            JsonDictionary m_DungeonEnter = (JsonDictionary)response.result;

            // もどす I/Fあり
            if (DungeonEnterEvent != null) DungeonEnterEvent(m_DungeonEnter);


            // 情報処理
            if (m_DungeonEnter.ContainsKey("units"))
            {
                JsonCollection DungeonEnter_units = (JsonCollection)m_DungeonEnter["units"];
                {
                    foreach (JsonDictionary unit in DungeonEnter_units)
                    {
                        Models.Unit _unit = new Models.Unit(unit);
                    }
                }
            }

            if (m_DungeonEnter.ContainsKey("objects"))
            {
                JsonCollection DungeonEnter_objects = (JsonCollection)m_DungeonEnter["objects"];
            }

            // The new path is read from index 0. MoveStart requires entry 0 to be the unit's
            // current cell before it walks on.
            m_EnterIndex = 0;

            // ユーザー設定保存
            Container.Get<UserSettingsService>().Save();

            setVariousEffect();

            // 移動情報を格納
            setMoveCells((JsonCollection)m_DungeonEnter["cells"]);
            
            // 最初の入る動き
            EffectLwfInit("sp_dungeon", "sp_dungeon_start", null, MoveStart);
        }

        /// <summary>
        /// The current path. Each entry has a cell_id and may carry event, fairy and index fields.
        /// setMoveCells swaps in a new list each time a reply arrives.
        /// </summary>
        private List<JsonDictionary> m_DungeonEnter_cellsList = null;
        private void setMoveCells(JsonCollection _cells)
        {
            JsonCollection DungeonEnter_cells = _cells;

            int idx = 0;

            m_DungeonEnter_cellsList = null;
            m_DungeonEnter_cellsList = new List<JsonDictionary>();

            foreach (JsonDictionary cell in DungeonEnter_cells)
            {
                m_DungeonEnter_cellsList.Add(cell);
            }
        }

        private void MoveStart()
        {
            // Continues the path from m_EnterIndex only when that entry is the cell the unit
            // already stands on, and otherwise does nothing. It then advances the index and walks
            // to the next entry; past the last entry, AddEnterIndex starts the finish. It runs
            // after the start effect, after events, after a battle and after a fairy.
            int _endPoint = (int)m_DungeonEnter_cellsList[m_EnterIndex]["cell_id"];

            // 終了時確認
            if (_endPoint != myUnitCellID) return;

            if (!AddEnterIndex())
            {
                // イベント確認
                NextWalk();
            }
        }

        /// <summary>
        /// Set true before each event effect and cleared by OnEventLwfEvent when the effect
        /// completes. The loops in OnNextWalk wait on it.
        /// </summary>
        private bool isEventAnimation = true;
        public void OnEventLwfEvent()
        {
            isEventAnimation = false;
        }

        // エフェクトLWF
        public void EffectLwfInit(string _flaName, string event_type, JsonDictionary eventDic = null,System.Action _OnComplete = null)
        {
            GameObject _Lwfobj = EffectLwf_Instantiate(_flaName);
            RectTransform _Rect = _Lwfobj.GetComponentInChildren<RectTransform>();
            DungeonEventEffect _EffectLwf = _Lwfobj.GetComponent<DungeonEventEffect>();
            _EffectLwf.FinalizeEvent += _OnComplete;

            switch (_flaName)
            {
                case "sp_dungeon_event":
                    _Rect.anchoredPosition3D = new Vector3(m_CellPositions[myUnitCellID].x, m_CellPositions[myUnitCellID].y, 0);
                    _EffectLwf.Init(m_dungeonID.ToString(), event_type, eventDic, m_CellOffset[myUnitCellID]);
                    break;
                case "sp_dungeon":
                case "sp_dungeon_add":
                    if (event_type == "warp_start")
                    {
                        _Rect.anchoredPosition3D = new Vector3(m_CellPositions[myUnitCellID].x + 10, m_CellPositions[myUnitCellID].y - 22, 0);
                        _EffectLwf.sp_dungeon_Init(event_type);
                    }
                    else if (event_type == "warp_end")
                    {
                        _Rect.anchoredPosition3D = new Vector3(m_CellPositions[myUnitCellID].x + 10, m_CellPositions[myUnitCellID].y - 16, 0);
                        _EffectLwf.sp_dungeon_Init(event_type);
                    }
                    else if (event_type.IndexOf("mission_star1") >= 0 || event_type.IndexOf("mission_star2") >= 0 || event_type.IndexOf("mission_star3") >= 0)
                    {
                        // event_typeにmissiontarが含まれてたら
                        _Rect.anchoredPosition3D = new Vector3(m_CellPositions[myUnitCellID].x + 5, m_CellPositions[myUnitCellID].y - 8, 0);
                        _EffectLwf.sp_dungeon_Init(event_type);
                    }
                    else
                    {
                        _Rect.anchoredPosition3D = new Vector3(-162, 106, 0);
                        _EffectLwf.sp_dungeon_Init(event_type);
                    }
                    break;
                case "sp_dungeon_add_loop":
                    if (event_type == "buff_various_effect")
                    {
                        // Parented to the unit so it moves with the unit and is destroyed with it.
                        _Lwfobj.transform.SetParent(m_MyUnit.transform);
                        m_buff_various_effect = _Lwfobj;

                        _Rect.anchoredPosition3D = new Vector3(6, -22, 0);
                        _EffectLwf.sp_dungeon_LoopInit(event_type);
                    }
                    else
                    {

                    }
                    break;
            }
        }
        [SerializeField] private GameObject eventLwfObj;
        [SerializeField] private GameObject sp_dungeon_LwfObj;
        [SerializeField] private GameObject sp_dungeon_add_LwfObj;
        [SerializeField] private GameObject sp_dungeon_addLoop_LwfObj;
        /// <summary>
        /// Only the four listed names create an object.
        /// </summary>
        private GameObject EffectLwf_Instantiate(string _flaName)
        {
            GameObject _Lwfobj = null;
            switch (_flaName)
            {
                case "sp_dungeon_event":
                    _Lwfobj = Instantiate(eventLwfObj);
                    break;
                case "sp_dungeon":
                    _Lwfobj = Instantiate(sp_dungeon_LwfObj);
                    break;
                case "sp_dungeon_add":
                    _Lwfobj = Instantiate(sp_dungeon_add_LwfObj);
                    break;
                case "sp_dungeon_add_loop":
                    _Lwfobj = Instantiate(sp_dungeon_addLoop_LwfObj);
                    break;
            }
            _Lwfobj.transform.SetParent(root_EFFECT_03);
            return _Lwfobj;
        }

        /// <summary>
        /// Reply of the latest Move command. Battle events pass it to BattleStartEvent, and
        /// litebattle and box events read prize boxes from it.
        /// </summary>
        private JsonDictionary m_dungeonMove = null;

        /// <summary>
        /// True while a cell event is handled. While it is set, FairyStart does nothing, GiveUpMove
        /// skips its pause handling and OnNextWalk does not start another event.
        /// </summary>
        private bool m_eventEnable = false;

        /// <summary>
        /// Runs after each arrival during a run and decides what happens at the reached entry. At a
        /// cell without an event, with no fairy or event active, it first waits out any pause and
        /// stops if the player gave up. Next, unless a give-up is pending or the quest is paused,
        /// it handles fairies and waits while a fairy click is pending. A cell event comes after
        /// that; otherwise the index advances and the next walk starts.
        /// </summary>
        private IEnumerator OnNextWalk()
        {
            // 途中中止（妖精中・イベント中はスルー）
            if (!m_is_fairy && !m_eventEnable && !m_DungeonEnter_cellsList[m_EnterIndex].ContainsKey("event"))//行動可能ポイントの時
            {
                yield return StartCoroutine(GiveUpMove());
                if (m_isGiveup)
                {
                    m_isGiveup = false;
                    CursorSetActive(false);
                    yield break;
                }
            }
            else
            {
                // Event and fairy cells cannot be paused, so any pending give-up request is
                // dropped here.
                is_GiveupWait = false;
                PauseParamReset();
            }

            // 中段ポーズでイベントスキップされた場合
            if (!is_GiveupWait)
            {
                if (!m_isGiveup)
                {
                    if (!m_isPauseQuest)
                    {
                        if (m_is_fairy)
                        {
                            // The fairy ends once a reached entry's own index field is at least
                            // m_fairyEndIndex, which is one past the index where it started.
                            if((int)m_DungeonEnter_cellsList[m_EnterIndex]["index"] >= m_fairyEndIndex)
                            {
                                FairyClose();
                            }
                        }

                        // 妖精イベント分岐
                        if (!m_is_fairy) FairyStart();

                        // Holds the run here between OnFairyClickEvent and FairyClose.
                        while (m_is_fairyWait)
                        {
                            yield return null;
                        }
                    }
                }
            }

            // イベント分岐
            if (!m_eventEnable)
            {
                if (m_DungeonEnter_cellsList[m_EnterIndex].ContainsKey("event"))
                {
                    CursorSetActive(false);
                    m_eventEnable = true;

                    JsonDictionary eventDic = (JsonDictionary)m_DungeonEnter_cellsList[m_EnterIndex]["event"];
                    string event_type = (string)eventDic["event_type"];

                    // Battle-type events ask the server first, because the effect shown and the
                    // next path come from the Move reply, not from the Enter data.
                    if (isBattleEvent(event_type))// Battle系移動
                    {
                        yield return StartCoroutine(DungeonMove());

                        // The Move reply's event replaces the Enter data's event and sets the
                        // effect and the battle type.
                        eventDic = (JsonDictionary)m_dungeonMove["event"];
                        event_type = (string)eventDic["event_type"];

                        isEventAnimation = true;
                        EffectLwfInit("sp_dungeon_event", event_type, eventDic, OnEventLwfEvent);

                        while (isEventAnimation)
                        {
                            // イベント終わって移動しつづけてるので残かくちゃくする
                            yield return null;
                        }

                        // The path from the Move reply replaces the current one and is read at the
                        // unchanged m_EnterIndex.
                        setMoveCells((JsonCollection)m_dungeonMove["cells"]);

                        // When a listener takes the battle, the coroutine ends here and the walk
                        // resumes later through OnBattleMove. Without a listener it goes on like
                        // any other event.
                        if (BattleEvent(event_type))
                        {
                            yield break;
                        }
                        else
                        {
                            
                        }
                    }
                    else if (event_type == "litebattle")// 特殊ケース　バトル前に移動しとく
                    {
                        // The Move call comes before the effect, so the effect receives the full
                        // Move reply, including its boxes.
                        isEventAnimation = true;

                        yield return StartCoroutine(DungeonMove());

                        setMoveCells((JsonCollection)m_dungeonMove["cells"]);

                        EffectLwfInit("sp_dungeon_event", event_type, m_dungeonMove, OnEventLwfEvent);

                        while (isEventAnimation)
                        {
                            // イベント終わって移動しつづけてるので残かくちゃくする
                            yield return null;
                        }
                    }
                    else
                    {
                        // 1. event通信取得　ロックする
                        // 2.Lwf再生 yield
                        // 3.取得した通信をもとに次の移動情報を送信
                        // 4.解除

                        isEventAnimation = true;

                        // Other events play their effect from the Enter data first and request the
                        // Move reply afterwards.
                        EffectLwfInit("sp_dungeon_event", event_type, eventDic, OnEventLwfEvent);

                        // Lwf
                        while (isEventAnimation)
                        {
                            yield return null;
                        }
                        yield return StartCoroutine(DungeonMove());

                        setMoveCells((JsonCollection)m_dungeonMove["cells"]);
                    }
                    

                    // Litebattle replies carry a boxes array and box replies a single rarity. Both
                    // add to the per-rarity counts.
                    if (event_type == "litebattle" ||event_type == "box")
                    {
                        setPrizeBox(m_dungeonMove,event_type);// 作った直後に楽箱エフェクトを再生する
                    }

                    m_eventEnable = false;

                    // Resumes on the replaced path. It only continues if the entry at m_EnterIndex
                    // matches the unit's cell.
                    MoveStart();

                    yield break;
                }
            }

            if (!AddEnterIndex())// trueだったらなにもせずスルー
            {
                NextWalk();
            }
        }

        /// <summary>
        /// Set by OnGiveup. It is cleared when GiveUpEvent is raised, at event or fairy cells, and
        /// by PauseParamReset.
        /// </summary>
        private bool is_GiveupWait = false;
        private IEnumerator GiveUpMove()
        {
            // Acts only before the last path entry and outside an event. When paused with a
            // give-up pending, it raises GiveUpEvent through OnPauseGiveUp. It then waits one
            // frame at a time until PauseOut lifts the pause or sets m_isGiveup.
            if (m_EnterIndex < m_DungeonEnter_cellsList.Count - 1)
            {
                if (!m_eventEnable)
                {
                    bool pause = false;

                    // ポーズかけられた。
                    if (m_isPauseQuest)
                    {
                        if (is_GiveupWait)
                        {
                            OnPauseGiveUp();
                        }

                        pause = true;
                    }

                    while (pause)
                    {
                        if (!m_isPauseQuest) pause = false;
                        if (m_isGiveup)
                        {
                            CursorSetActive(false);
                            pause = false;
                            yield break;
                        }
                        yield return null;
                    }
                }
            }

            yield break;
        }

        private IEnumerator DungeonMove()
        {
            // Cleared first so a failed or slow call cannot leave the previous reply in place. The
            // reply is stored, user settings are saved and the buff effect is refreshed.
            m_dungeonMove = null;

            Engine engine = Container.Get<Brirezo.Core.Engine>();

            RpcService.Response response = engine.rpc.ObtainResponse();
            // Sends only the current path index, so the server learns the position from
            // m_EnterIndex.
            yield return engine.rpc.CallWait(Commands.Dungeon.Move(m_EnterIndex), response);
            m_dungeonMove = (JsonDictionary)response.result;

            // save
            Container.Get<UserSettingsService>().Save();// すぐ書き換わる

            setVariousEffect();
        }
        private bool isBattleEvent(string _eventType)
        {
            // Monster, rare, boss, defcon and door count as battle events, and BattleEvent checks
            // the same list.
            if (_eventType == "monster" || _eventType == "rare" || _eventType == "boss" || _eventType == "defcon" || _eventType == "door")
            {
                return true;
            }
            return false;
        }

        private bool BattleEvent(string _eventType)
        {
            // Starts a battle only when BattleStartEvent has a subscriber. Rare uses battle5 with
            // the rare transition, boss and door use battle2 with the rare transition, and the
            // others use battle5 with the normal one. The event itself is raised from the
            // transition's completion callback. Returns false, so the walk goes on, for other
            // types or when there is no subscriber.
            if (_eventType == "monster" || _eventType == "rare" || _eventType == "boss" || _eventType == "defcon" || _eventType == "door")
            {
                if (BattleStartEvent != null)
                {
                    Container.Get<SoundService>().Bgm.Play("battle5", false);

                    if (_eventType == "rare")
                    {
                        Container.Get<SoundService>().Bgm.Play("battle5", false);
                        EffectLwfInit("sp_dungeon", "battle_transition_rare", null, OnBattleStartEffect);
                    }
                    else if (_eventType == "boss" || _eventType == "door")
                    {
                        Container.Get<SoundService>().Bgm.Play("battle2", false);
                        EffectLwfInit("sp_dungeon", "battle_transition_rare", null, OnBattleStartEffect);
                    }
                    else
                    {
                        Container.Get<SoundService>().Bgm.Play("battle5", false);
                        EffectLwfInit("sp_dungeon", "battle_transition_normal", null, OnBattleStartEffect);
                    }

                    m_eventEnable = false;
                    return true;
                }
            }
            return false;
        }

        private void OnBattleStartEffect()
        {
            BattleStartEvent(m_dungeonMove, m_keepBoxes);// もどす I/Fあり バトル後利用
        }

        private void NextWalk()
        {
            // Fades the cursor in and walks to the path entry at m_EnterIndex. With no path it
            // does nothing.
            if (m_DungeonEnter_cellsList != null)
            {
                CursorSetActive(true);

                int _endPoint = (int)m_DungeonEnter_cellsList[m_EnterIndex]["cell_id"];
                UnitMoveWalkInit(_endPoint);
            }
        }

        private bool AddEnterIndex()
        {
            // Advances to the next path entry. Past the last one it ends the run: it hides the
            // cursor, clears m_isDungeonEnterMoving, closes any fairy and plays the end effect,
            // whose completion calls DungeonFinish. It returns true only in that case, so callers
            // walk on only on false.
            m_EnterIndex++;
            if (m_EnterIndex >= m_DungeonEnter_cellsList.Count)
            {
                CursorSetActive(false);

                m_isDungeonEnterMoving = false;

                FairyClose(true);

                EffectLwfInit("sp_dungeon", "sp_dungeon_end", null, OnDungeonFinishEffect);
                return true;
            }
            return false;
        }

        private void OnDungeonFinishEffect()
        {
            StartCoroutine(DungeonFinish());
        }

        public void OnBattleMove(JsonDictionary _resultjson)
        {
            // ゲーム速度変更
            Time.timeScale = DUNGEON_GAME_SPEED;

            // Entry point after a battle: the path comes from the battle result and is continued
            // by MoveStart at the unchanged m_EnterIndex.
            setMoveCells((JsonCollection)_resultjson["cells"]);
            MoveStart();
        }

        private IEnumerator DungeonFinish()
        {
            // ゲーム速度変更
            Time.timeScale = DUNGEON_GAME_SPEED;

            Engine engine = Container.Get<Brirezo.Core.Engine>();

            RpcService.Response response = engine.rpc.ObtainResponse();
            // Sends Finish. When the reply marks new_completed as true, it waits for the mask's
            // completed redraw before raising DungeonFinishEvent.
            yield return engine.rpc.CallWait(Commands.Dungeon.Finish(), response);

            JsonDictionary m_DungeonFinish = (JsonDictionary)response.result;
            if (m_DungeonFinish.ContainsKey("new_completed"))
            {
                if ((bool)m_DungeonFinish["new_completed"])// 初クリアだったら
                {
                    Coroutine mycoroutine = StartCoroutine(MapImage_Controller.RedrawMaskCompleted());
                    yield return mycoroutine;
                }
            }

            // もどす I/Fあり
            if (DungeonFinishEvent != null) DungeonFinishEvent(m_DungeonFinish, "Finish");

            yield break;
        }

        // 天気
        [SerializeField] private LWFPX LWF_weather;
        private bool isWeatherEffectInit = false;
        private List<string> WeatherEffectChainMCList = new List<string>();

        /// <summary>
        /// Adds the type to the chain list if it is new and initialises the LWF once. It then
        /// switches to the movie clip whose index is the type's position in the list. After type A
        /// and then type B were set, setting B selects clip 1 and setting A selects clip 0.
        /// </summary>
        public void SetWeatherEffect(string _weatherType)
        {
            setWeatherEffectChainMC(_weatherType);

            if (isWeatherEffectInit == false)
            {
                LWF_weather.Init();
                isWeatherEffectInit = true;
            }

            int setMCID = 0;
            foreach (string weathertype in WeatherEffectChainMCList)
            {
                if (weathertype == _weatherType) break;
                setMCID++;
            }

            LWF_weather.ChangeMC(setMCID);
        }

        // ChainList作成　2回目の生成を防ぐ
        private void setWeatherEffectChainMC(string _weatherType)
        {
            // Adds the type only if it is absent and then resends the whole list. Since the list
            // only grows at the end, the clip index of an earlier type stays the same.
            bool isAdd = true;

            foreach (var weathertype in WeatherEffectChainMCList)
            {
                if (weathertype == _weatherType) isAdd = false;
            }

            if (isAdd)
            {
                WeatherEffectChainMCList.Add(_weatherType);
                LWF_weather.setChainMC(WeatherEffectChainMCList.ToArray());
            }
        }

        

        // 警戒
        [SerializeField] private DungeonDefcon LWF_defcon;
        public void SetDefconEffect(bool _isActive)
        {
            LWF_defcon.setDefcon(_isActive);
        }


        //楽箱

        [SerializeField] private Brirezo.Components.Battle.PrizeBoxesIndicator PrizeBoxes;
        private const int BOX_VARIATION = 4;
        private bool isBoxInitialize = false;
        /// <summary>
        /// Count of held boxes per rarity. A server rarity r is stored at index r - 1, so valid
        /// rarities are 1 to 4.
        /// </summary>
        private int[] m_keepBoxes = new int[4];
        public Brirezo.Models.PrizeBoxes m_prizeBoxes = new Brirezo.Models.PrizeBoxes();

        // sp_dungeon event削除
        // sp_dungeon_add_loop イベントボッタンを押した後の建物生成
        // sp_dungeon_event たからボックス
        
        private void PrizeBoxInitialize()
        {
            // Replaces the counts and the box model with new empty ones and hands both to the
            // indicator. Until this has run once, setPrizeBox and the other updaters change the
            // counts without refreshing the indicator.
            if(m_keepBoxes != null)
            {
                m_keepBoxes = null;
                m_keepBoxes = new int[4];
            }

            if (m_prizeBoxes != null)
            {
                m_prizeBoxes = null;
                m_prizeBoxes = new Models.PrizeBoxes();
            }

            PrizeBoxes.DungeonBoxInitialize(m_prizeBoxes, m_keepBoxes);
            isBoxInitialize = true;
        }

        /// <summary>
        /// setPrizeBox
        /// </summary>
        /// <param name="_raw">RpcResult</param>
        /// <param name="_event_type">Battle...litebattle,box,restore</param>
        public void setPrizeBox(JsonDictionary _raw,string _event_type)
        {
            // For litebattle, each entry of boxes adds one at rarity - 1; a box reply with rarity
            // 3, for example, increments index 2. For restore, boxes is an object keyed "1" to "4"
            // whose values overwrite the counts. Other types and a null _raw change nothing but
            // still refresh the indicator.
            if (_raw != null)
            {
                if (_event_type != string.Empty)
                {
                    if (_event_type == "litebattle")
                    {
                        if (_raw.ContainsKey("boxes"))
                        {
                            JsonCollection wonLootBoxes = (JsonCollection)_raw["boxes"];
                            foreach (JsonDictionary wonLootBox in wonLootBoxes)
                            {
                                if (wonLootBox.ContainsKey("rarity"))
                                {
                                    int rarity = (int)wonLootBox["rarity"] - 1;
                                    m_keepBoxes[rarity]++;
                                }
                            }
                        }
                    }
                    else if(_event_type == "box")
                    {
                        if (_raw.ContainsKey("rarity"))
                        {
                            int rarity = (int)_raw["rarity"] - 1;
                            m_keepBoxes[rarity]++;
                        }
                    }
                    else if (_event_type == "restore")
                    {
                        if (_raw.ContainsKey("boxes"))
                        {
                            JsonDictionary wonLootBoxes = (JsonDictionary)_raw["boxes"];
                            if(wonLootBoxes != null)
                            {
                                if(wonLootBoxes.ContainsKey("1")) m_keepBoxes[0] = (int)wonLootBoxes["1"];
                                if (wonLootBoxes.ContainsKey("2")) m_keepBoxes[1] = (int)wonLootBoxes["2"];
                                if (wonLootBoxes.ContainsKey("3")) m_keepBoxes[2] = (int)wonLootBoxes["3"];
                                if (wonLootBoxes.ContainsKey("4")) m_keepBoxes[3] = (int)wonLootBoxes["4"];
                            }
                        }
                    }
                    
                }
            }

            // 更新
            if (isBoxInitialize) PrizeBoxes.DungeonBoxSet(m_prizeBoxes, m_keepBoxes);
        }

        public void setPrizeBoxFairy(int _rarity)
        {
            // _rarity is already zero-based here. FairyCloseWait passes the server rarity minus 1.
            m_keepBoxes[_rarity]++;

            // 更新
            if (isBoxInitialize) PrizeBoxes.DungeonBoxSet(m_prizeBoxes, m_keepBoxes);
        }

        public void OnBattleKeepBox(int[] _refresh_keeps)
        {
            // Arrays are reference types, so the caller's array itself becomes the counts, and
            // later changes to it show up here.
            m_keepBoxes = _refresh_keeps;

            // 更新
            if (isBoxInitialize) PrizeBoxes.DungeonBoxSet(m_prizeBoxes, m_keepBoxes);
        }

        

        private void OnEnterItemOver()
        {
            if (EnterItemOverEvent != null) EnterItemOverEvent();
        }

        private void OnEnterUnitOver()
        {
            if (EnterUnitOverEvent != null) EnterUnitOverEvent();
        }

        private void OnEnterTreasureOver()
        {
            if (EnterTreasureOverEvent != null) EnterTreasureOverEvent();
        }

        /// <summary>
        /// Set by OnTreasureOverRestart(true) and by RestoreEnter, and cleared by setCursor.
        /// </summary>
        private bool m_TreasureOveredStart = false;// 自由移動をした。の判定
        public void OnTreasureOverRestart(bool _isOK)
        {
            if(_isOK)
            {
                m_TreasureOveredStart = true;
                StartCoroutine(DungeonEnter(m_selectedCellID));
            }
            else
            {
                m_TreasureOveredStart = false;
            }
        }

        public void RestoreEnter(JsonDictionary _restore, bool _isBattle, JsonDictionary _event = null)
        {
            // Rebuilds a run in progress from saved data without calling Enter. It marks the run
            // active and the treasure check as passed, restores the game speed and box counts, and
            // raises DungeonEnterEvent with the saved base. It then loads the saved path and puts
            // the unit on the entry at current_cell_index. Walking resumes only when
            // RestoreMoveStart is called.
            JsonDictionary _dungeon_enter = (JsonDictionary)_restore["base"];

            // 初回移動
            m_isDungeonEnterMoving = true;
            m_TreasureOveredStart = true;

            // ゲーム速度変更
            Time.timeScale = DUNGEON_GAME_SPEED;
            // 楽箱初期化
            PrizeBoxInitialize();
            // 楽箱情報取得
            setPrizeBox(_restore, "restore");


            //---------
            // 開始通信
            if (DungeonEnterEvent != null) DungeonEnterEvent(_dungeon_enter);

            // ユニットと楽箱の作り直し
            if (_dungeon_enter.ContainsKey("units"))
            {
                JsonCollection DungeonEnter_units = (JsonCollection)_dungeon_enter["units"];
                {
                    foreach (JsonDictionary unit in DungeonEnter_units)
                    {
                        Models.Unit _unit = new Models.Unit(unit);
                    }
                }
            }

            if (_dungeon_enter.ContainsKey("objects"))
            {
                JsonCollection DungeonEnter_objects = (JsonCollection)_dungeon_enter["objects"];
            }


            // 情報
            m_EnterIndex = 0;
            int start = (int)_dungeon_enter["start_cell_id"];
            int end = (int)_dungeon_enter["end_cell_id"];

            if (_isBattle)
            {
                // Placed on the start cell first, then moved to the saved path entry below.
                setMyUnitPosition_forID(start);

                // 移動情報を格納
                setMoveCells((JsonCollection)_dungeon_enter["cells"]);

                // 最終地点（貯めてた歩き)を統一
                m_EnterIndex = (int)_dungeon_enter["current_cell_index"];

                int _CellID = (int)m_DungeonEnter_cellsList[m_EnterIndex]["cell_id"];
                setMyUnitPosition_forID(_CellID);
            }
            else
            {
                // 移動情報を格納
                setMoveCells((JsonCollection)_dungeon_enter["cells"]);

                // 最終地点（貯めてた歩き)を統一
                m_EnterIndex = (int)_dungeon_enter["current_cell_index"];

                int _CellID = (int)m_DungeonEnter_cellsList[m_EnterIndex]["cell_id"];
                setMyUnitPosition_forID(_CellID);

                // 異常移動終了
                if (DungeonRestoreEndEvent != null) DungeonRestoreEndEvent();
            }


            // フラグ旗を立てる
            if (m_IsWonder)
            {
                MakeSymbol("flag2", end);
            }
            else
            {
                MakeSymbol("flag1", end);
            }

            // マスク用テクスチャ更新
            MapImage_Controller.RedrawMaskTexture((int)m_CellOffset[myUnitCellID].x, (int)m_CellOffset[myUnitCellID].y);
        }

        public void RestoreMoveStart()
        {
            // Plays the start effect and continues through MoveStart, which needs the restored
            // entry to match the unit's cell.
            EffectLwfInit("sp_dungeon", "sp_dungeon_start", null, MoveStart);
        }

        //-------------------------------------
        // 中段ポーズ関連
        public void PauseParamReset()
        {
            // Clears the pause, the pending give-up and the give-up decision together.
            m_isPauseQuest = false;
            is_GiveupWait = false;
            m_isGiveup = false;
        }
        public void PauseIn()
        {
            m_isPauseQuest = true;
        }

        public void PauseOut(bool _isGiveup = false)
        {
            // Passing true makes GiveUpMove stop waiting and OnNextWalk end the run at the current
            // cell. Passing false lets the walk continue.
            m_isGiveup = _isGiveup;
            m_isPauseQuest = false;
        }

        private bool m_isPauseQuest = false;// 中断ポーズ中
        private bool m_isGiveup = false;//撤退フラグ

        public void OnGiveup()
        {
            // Requests a give-up that takes effect at the next arrival. It is refused with no
            // path, at an event or fairy cell while no event is active, within the first two
            // entries, or at the last entry. Otherwise it pauses the quest and marks the give-up
            // as pending for GiveUpMove.
            if (m_DungeonEnter_cellsList != null)
            {
                if (!m_eventEnable)// 妖精中はスルー
                {
                    if (m_DungeonEnter_cellsList[m_EnterIndex].ContainsKey("event"))//行動可能ポイントの時
                    {
                        return;
                    }
                }

                if (!m_eventEnable)// 妖精中はスルー
                {
                    if (m_DungeonEnter_cellsList[m_EnterIndex].ContainsKey("fairy"))//行動可能ポイントの時
                    {
                        return;
                    }
                }
            }
            else
            {
                return;
            }
            

            // 1以下 2 file02がおかしい
            if (m_EnterIndex <= 1) return;

            if (m_EnterIndex < m_DungeonEnter_cellsList.Count - 1)
            {
                is_GiveupWait = true;
                PauseIn();
            }
        }

        public void OnPauseGiveUp()
        {
            // The pending flag is cleared before GiveUpEvent is raised, so GiveUpMove raises it
            // only once per request.
            is_GiveupWait = false;
            if (GiveUpEvent != null) GiveUpEvent(m_prizeBoxes,m_keepBoxes);
        }

        //------------
        //妖精イベント
        private bool m_is_fairy = false;//妖精中
        private bool m_is_fairyWait = false;//妖精待機
        [SerializeField] private GameObject eventLwfFairyObj;
        [SerializeField] private GameObject eventLwfFairyTextObj;
        [SerializeField] private GameObject eventLwfFairyloopObj;
        //ループ系エフェクト
        private List<DungeonEventEffect> fairyloopEffectList = null;
        /// <summary>
        /// Start is the path index field where the fairy began, and end is start + 1.
        /// </summary>
        private int m_fairyStartIndex = 0;//妖精始まる、終わるのインデックス
        private int m_fairyEndIndex = 0;
        private JsonDictionary m_fairyDic = null;


        // 開始しているか？
        private bool FairyStart()
        {
            // Starts a fairy at the current entry when no event is active and the entry's
            // fairy_type is resource or box. It records the index range, plays the start effect
            // and four loop effects, slows the walk to a tenth and raises FairyStartEvent. It
            // returns whether a fairy is active, which may also be true from an earlier start.
            if (!m_eventEnable)
            {
                if (m_DungeonEnter_cellsList[m_EnterIndex].ContainsKey("fairy"))
                {
                    m_fairyDic = (JsonDictionary)m_DungeonEnter_cellsList[m_EnterIndex]["fairy"];

                    if (m_fairyDic != null)
                    {
                        string fairy_type = (string)m_fairyDic["fairy_type"];

                        if (fairy_type == "resource" || fairy_type == "box")
                        {
                            m_is_fairy = true;
                        }

                        if (m_is_fairy)
                        {
                            if (fairyloopEffectList == null) fairyloopEffectList = new List<DungeonEventEffect>();

                            m_fairyStartIndex = (int)m_DungeonEnter_cellsList[m_EnterIndex]["index"];
                            m_fairyEndIndex = m_fairyStartIndex + 1;

                            FairyEffect("fairy_start", string.Empty, OnFairyEffect_FairyStart);
                            FairyEffect("fairy_loop", "loop", OnFairyEffect_FairyStart);
                            FairyEffect("fairy_hand_loop", "loop", OnFairyEffect_FairyStart);
                            FairyEffect("fairy_frame_loop", "loop", OnFairyEffect_FairyStart);
                            FairyEffect("fairy_attn_loop", "loop", OnFairyEffect_FairyStart);


                            m_walk_speed_rate = WALK_SPEED_RATE * WALK_SPEED_RATE_FAIRY_ENABLED;

                            if (FairyStartEvent != null) FairyStartEvent(fairy_type);
                        }
                    }
                }
            }
            return m_is_fairy;
        }

        public void OnFairyClickEvent()
        {
            //updateをとめる
            if(FairyClickEvent != null)
            {
                // Only with a FairyClickEvent listener: it holds OnNextWalk in its wait loop,
                // stops the walk by setting the speed rate to 0, and passes m_fairyEndIndex to the
                // listener.
                m_is_fairyWait = true;
                m_walk_speed_rate = 0f;
                Time.timeScale = DUNGEON_GAME_SPEED;
                //通信処理　Callfairy

                FairyClickEvent(m_fairyEndIndex);
            }
        }

        public void OnFairyClickMove(JsonCollection _cells)
        {
            // Ignored unless a fairy is active. It replaces the path and shows the reward text,
            // whose completion closes the fairy and resumes through MoveStart.
            if (m_is_fairy)
            {
                setMoveCells(_cells);
                FairyCloseWait();
            }
        }

        //  終わりを待つけど、まわしとくブロック追加の時（多くの場合）
        private void FairyCloseWait()
        {
            // Shows the reward text for the stored fairy and then clears it. Resource fairies show
            // resource_type and quantity. Box fairies show the box text and add one box at the box
            // rarity minus 1.
            if (m_fairyDic != null)
            {
                string fairy_type = (string)m_fairyDic["fairy_type"];

                if (fairy_type == "resource")
                {
                    string resource_type = (string)m_fairyDic["resource_type"];
                    int quth = (int)m_fairyDic["quantity"];
                    FairyResourceText(resource_type, quth, OnCompleteFairyText);
                }
                else if (fairy_type == "box")
                {
                    FairyBoxText(OnCompleteFairyText);

                    int rarlity = (int)m_fairyDic["box"]["rarity"];
                    setPrizeBoxFairy(rarlity - 1);
                }

                m_fairyDic = null;
            }
        }

        // 何かの原因で必ず閉じる
        private void FairyClose(bool _isForceClose = false)
        {
            // Restores the walk speed, clears all fairy state and raises FairyCancelEvent, even
            // when no fairy is active. It deletes the loop effects, and only when loop effects
            // existed it plays the closing frame and end effects.
            m_walk_speed_rate = WALK_SPEED_RATE;
            m_is_fairy = false;
            m_is_fairyWait = false;
            m_fairyStartIndex = 0;
            m_fairyEndIndex = 0;

            if(FairyCancelEvent != null) FairyCancelEvent();

            if (fairyloopEffectList != null)
            {
                foreach (var item in fairyloopEffectList)
                {
                    item.Delete();
                }

                fairyloopEffectList = null;

                FairyEffect("fairy_frame_end", string.Empty, OnFairyEffect_FairyStart);
                FairyEffect("fairy_end", string.Empty, OnFairyEffect_FairyStart);
            }
        }

        private void FairyEffect(string _fairy_type, string _loopType, System.Action _OnComplete = null)
        {
            GameObject _FairyLwfobj = null;
            if (_loopType == "loop")
            {
                _FairyLwfobj = Instantiate(eventLwfFairyloopObj);
            }
            else
            {
                _FairyLwfobj = Instantiate(eventLwfFairyObj);
            }
            _FairyLwfobj.transform.SetParent(root_EFFECT_03);

            RectTransform _Rect = _FairyLwfobj.GetComponentInChildren<RectTransform>();
            DungeonEventEffect _EffectLwf = _FairyLwfobj.GetComponent<DungeonEventEffect>();

            switch (_fairy_type)
            {
                case "fairy_loop":
                    _Rect.anchoredPosition3D = new Vector3(m_CellPositions[myUnitCellID].x, m_CellPositions[myUnitCellID].y, 0);
                    _EffectLwf.sp_dungeon_fairyloop_OffsetInit(_fairy_type,m_CellOffset[myUnitCellID]);
                    fairyloopEffectList.Add(_EffectLwf);
                    break;
                case "fairy_frame_loop":
                    _Rect.anchoredPosition3D = new Vector3(-162, 106, 0);
                    _EffectLwf.sp_dungeon_fairyloop_Init(_fairy_type);
                    fairyloopEffectList.Add(_EffectLwf);
                    break;
                case "fairy_hand_loop":
                case "fairy_attn_loop":
                    _Rect.anchoredPosition3D = new Vector3(424, -320, 0);
                    _EffectLwf.sp_dungeon_fairyloop_Init(_fairy_type);
                    fairyloopEffectList.Add(_EffectLwf);
                    break;
                case "fairy_frame_end":
                    _Rect.anchoredPosition3D = new Vector3(-162, 106, 0);
                    _EffectLwf.FinalizeEvent += _OnComplete;
                    _EffectLwf.sp_dungeon_fairy_Init(_fairy_type);
                    break;
                case "fairy_end":
                case "fairy_start":
                    _Rect.anchoredPosition3D = new Vector3(m_CellPositions[myUnitCellID].x, m_CellPositions[myUnitCellID].y, 0);
                    _EffectLwf.FinalizeEvent += _OnComplete;
                    _EffectLwf.sp_dungeon_fairy_OffsetInit(_fairy_type, m_CellOffset[myUnitCellID]);
                    break;
            }
        }

        //アイテム使用時
        private void FairyResourceText(string _resourcetype, int _quantity, System.Action _OnComplete = null)
        {
            // A text effect on the unit's cell. Its FairyText_FinalizeEvent carries the completion
            // callback.
            GameObject _FairyLwfobj = null;

            _FairyLwfobj = Instantiate(eventLwfFairyTextObj);
            _FairyLwfobj.transform.SetParent(root_EFFECT_03);
            RectTransform _Rect = _FairyLwfobj.GetComponentInChildren<RectTransform>();
            _Rect.anchoredPosition3D = new Vector3(m_CellPositions[myUnitCellID].x, m_CellPositions[myUnitCellID].y, 0);
            DungeonEventEffect _EffectLwf = _FairyLwfobj.GetComponent<DungeonEventEffect>();
            _EffectLwf.FairyText_FinalizeEvent += _OnComplete;

            _EffectLwf.Fairy_RresourceText_Init(_resourcetype, _quantity, m_CellOffset[myUnitCellID]);
        }

        private void FairyBoxText(System.Action _OnComplete = null)
        {
            GameObject _FairyLwfobj = null;

            _FairyLwfobj = Instantiate(eventLwfFairyTextObj);
            _FairyLwfobj.transform.SetParent(root_EFFECT_03);
            RectTransform _Rect = _FairyLwfobj.GetComponentInChildren<RectTransform>();
            _Rect.anchoredPosition3D = new Vector3(m_CellPositions[myUnitCellID].x, m_CellPositions[myUnitCellID].y, 0);
            DungeonEventEffect _EffectLwf = _FairyLwfobj.GetComponent<DungeonEventEffect>();
            _EffectLwf.FairyText_FinalizeEvent += _OnComplete;

            _EffectLwf.Fairy_BoxText_Init(1, m_CellOffset[myUnitCellID]);
        }

        public void OnCompleteFairyText()
        {
            // Closes the fairy first so the speed and the wait flag are reset, then continues the
            // replaced path.
            FairyClose();
            MoveStart();
        }

        private void OnFairyEffect_FairyStart()
        {
        }
    }
}
