/*
 * Builds and runs a map screen for one event. On load it plays music, fetches the event state by
 * RPC, logs the visit and waits for two asset bundles. It then copies the response into fields and
 * per-room arrays, and spawns a map clip, character icon and click wiring for each of up to 20
 * rooms, plus a shop object. ParamsInit must run before MapTipsInit, because it destroys the
 * previous objects and allocates the arrays that MapTipsInit fills by room index. After the build,
 * OpeningAction picks one intro, and room clicks either open a talk popup with a random message or
 * go to the quest screen, throttled by a 0.3 second lock.
 */
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using UnityEngine.UI;
using Brirezo.Views;
using Or.UI;
using Or.DI;

namespace Brirezo.Views {
    public class Event16042201Action : Action<Event16042201View>
    {
        /// <summary>
        /// Display state per room, derived in setRoomStatus: NO_FIND when the room is absent from
        /// the response, FIND when it is new, CLEAR when it is complete, ENABLED otherwise.
        /// </summary>
        private enum RoomStatus{
            NO_FIND,
            FIND,
            ENABLED,
            CLEAR,    
        }
        /// <summary>
        /// Length of every per-room array and the number of rooms MapTipsInit visits; index i reads
        /// the response key for room i + 1, so keys "1" to "20" are read.
        /// </summary>
        private const int ROOM_LIMIT = 20;
        /// <summary>
        /// Response entry "rooms", keyed by room number as a string; when it is null no room is
        /// built, but the shop still is.
        /// </summary>
        private JsonDictionary m_rooms;
        private GameObject[] m_mapMC;
        private RoomStatus[] m_RoomStatus;
        private GameObject[] m_icons;
        private bool m_is_first_access = false;
        /// <summary>
        /// Event point count, shown through eventPointSet.
        /// </summary>
        private int m_quantity = 0;
        /// <summary>
        /// Value passed to view.repair by RepairRate.
        /// </summary>
        private int m_repair_rate  = 0;
        /// <summary>
        /// Response entry "complete", passed whole to the clear result popup as its item data.
        /// </summary>
        private JsonDictionary m_complete;
        private bool m_is_add_quest = false;
        private bool m_is_open_shop_new = false;
        private bool m_is_shop_add_item = false;
        private bool m_is_open_shop = false;
        private bool[] m_is_roomEnable;
        private bool[] m_is_new;
        private bool[] m_is_completes;
        /// <summary>
        /// True while a room has an unshown message; OnClickRoom uses it to pick the new-style
        /// frame, and it is cleared locally once the talk popup closes.
        /// </summary>
        private bool[] m_is_messages;
        private JsonCollection[] m_messageJsons;
        /// <summary>
        /// Character card per room; 0 means no character, which hides the icon's character and
        /// makes a click go to the quest screen instead of a talk popup.
        /// </summary>
        private int[] m_CardIDs;
        private string[] m_charaName;
        private bool m_isViewReloading = false;
        /// <summary>
        /// Set when the response has a "complete" entry and cleared when the clear result popup
        /// closes; it routes OpeningAction to the clear sequence.
        /// </summary>
        private bool m_IsCompleteAction = false;
        /// <summary>
        /// Only passed to the clear popup's init.
        /// </summary>
        private bool m_isIOS = false;
        private GameObject m_mapshop;
        public mapShop m_mapShopItem;
        /// <summary>
        /// Click lock set by BTResetInit and cleared by BTReset 0.3 s later, so a second room click
        /// inside that window is ignored.
        /// </summary>
        private bool isClickBT = false;
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // Frees unreferenced assets before this screen loads its two event bundles.
            Resources.UnloadUnusedAssets();

            // BGM作成
            engine.sound.Bgm.Play("magicschool",false);

            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Event16042201.Get(), response);
            JsonDictionary event_16042201 = (JsonDictionary)response.result;
            // Logs the visit; no response object is passed, so the result is not read.
            yield return engine.rpc.CallWait(Event16042201.SaveEnterLog(), null);

            if(engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.APPSTORE)
            {
                m_isIOS = true;
            }

            // Both bundle loads finish before the title image and room clips are set up.
            yield return StartCoroutine(loadAssetImages());
            yield return StartCoroutine(loadAsset());

            var path1= ImageHelper.GetEventImagePath(16042201, "title", ImageHelper.EventImageTypes.PNG);
            view.titleImage.GetComponent<ImageLazyLoader>().Load(path1);

            // The map root stays hidden while the rooms and shop are rebuilt and is shown again at
            // the end of the build.
            view.mapUIRootObj.SetActive(false);
            view.LWF_BG.Init();
            
            // setEventStatus fills the flags and m_rooms that MapTipsInit reads, so it must run
            // first; ParamsInit then supplies fresh 20-slot arrays.
            setEventStatus(event_16042201);
            ParamsInit();
            yield return StartCoroutine(MapTipsInit(event_16042201));
            view.mapUIRootObj.SetActive(true);
            RepairRate();

            view.QuestButton.onClick.AddListener(OnClickQuestButton);
            view.header.homeButton.onClick.AddListener(OnClickHomeButton);
            view.HowToButton.onClick.AddListener(OnClickHowToButton);
            OpeningAction();
        }
        /// <summary>
        /// Picks one intro in priority order: first access, then a pending completion, then the
        /// quest-added effect. Example: a first access whose response also has "complete" shows
        /// only the how-to popup, and the quest-added effect may follow when that popup closes; the
        /// clear sequence is not shown in this load.
        /// </summary>
        private void OpeningAction(){
            //最初のアクセスかどうか
            if(m_is_first_access){
                FirstAccess();
            }else if(m_IsCompleteAction){
                // Subscribes before starting the popup so that its completion event opens the
                // result popup.
                view.clear_popup.CompleteEvent += OnClearPopupEffectComplete;
                view.clear_popup.ClearPopupInit(m_isIOS);
            }else{
                addQuestInit();
            }
        }

        private void FirstAccess(){
            HowToInit(m_is_first_access);
        }
        /// <summary>
        /// Opens the how-to popup; only when it was opened for a first access does its close
        /// continue to addQuestInit. The how-to button passes the default false, so closing the
        /// popup then does nothing more.
        /// </summary>
        private void HowToInit(bool _isFirst = false){
            var args = new Event16042201HowToPopupAction.Args(isFirstAccess:_isFirst);
            dispatcher.AddPopupAction<Event16042201HowToPopupAction>(args, null, result => 
            {
                var data = result as Event16042201HowToPopupAction.Result;
                if(data.isFirstAccess){
                    addQuestInit();
                }
            });
        }

        /// <summary>
        /// Plays the unlock effect only when the response flagged an added quest.
        /// </summary>
        private void addQuestInit(){
            if(m_is_add_quest){
                LWFef_release();
            }
        }

        /// <summary>
        /// Scans every key of the response and copies the known ones into fields. A key absent from
        /// the response leaves the field's previous value, which matters on reload, and a
        /// "complete" key of any value switches on the clear sequence.
        /// </summary>
        private void setEventStatus(JsonDictionary event_16042201){
            foreach(var keyval in event_16042201){
                if(keyval.Key == "is_first_access"){
                    m_is_first_access = (bool)event_16042201["is_first_access"];
                }
                if(keyval.Key == "quantity"){
                    m_quantity = (int)event_16042201["quantity"];
                }
                if(keyval.Key == "repair_rate"){
                    m_repair_rate = (int)event_16042201["repair_rate"];
                }
                if(keyval.Key == "is_add_quest"){
                    m_is_add_quest = (bool)event_16042201["is_add_quest"];
                }
                if(keyval.Key == "is_open_shop_new"){
                    m_is_open_shop_new = (bool)event_16042201["is_open_shop_new"];
                }
                if(keyval.Key == "is_shop_add_item"){
                    m_is_shop_add_item = (bool)event_16042201["is_shop_add_item"];
                }
                if(keyval.Key == "is_open_shop"){
                    m_is_open_shop = (bool)event_16042201["is_open_shop"];
                }
                if(keyval.Key == "rooms"){
                    m_rooms = (JsonDictionary)event_16042201["rooms"];
                }
                if(keyval.Key == "complete"){
                    m_complete = (JsonDictionary)event_16042201["complete"];
                    m_IsCompleteAction = true;
                }
                
            }
            // Runs after the scan, so it shows this response's quantity, or the previous value
            // when the key is absent.
            eventPointSet(m_quantity);
        }

        /// <summary>
        /// Fills the per-room arrays from m_rooms and builds each room in a fixed order, with
        /// status first, since setRoom and setIcon both branch on it.
        /// </summary>
        private IEnumerator MapTipsInit(JsonDictionary event_16042201)
        {
            if(m_rooms != null){
                for(int room_index = 0; room_index < m_mapMC.Length; room_index++){
                    // Each slot is reset first, so a room missing from m_rooms ends as NO_FIND
                    // with no card and no messages, even on reload.
                    m_is_roomEnable[room_index] = false;
                    m_is_new[room_index] = false;
                    m_is_completes[room_index] = false;
                    m_is_messages[room_index] = false;
                    m_messageJsons[room_index] = null;
                    m_CardIDs[room_index] = 0;
                    m_charaName[room_index] = string.Empty;
                  
                    // Example: room_index 4 reads key "5".
                    var roomid = room_index + 1;
                    if(m_rooms.ContainsKey(roomid.ToString())){
                        Debug.Log("room_index : " + room_index + "--------------------");
                        m_is_roomEnable[room_index] = true;
                        var room = (JsonDictionary)m_rooms[roomid.ToString()];
                        foreach(var keyval in room){
                            if(keyval.Key == "is_new"){
                                m_is_new[room_index] = (bool)room["is_new"];
                            }
                            if(keyval.Key == "is_complete"){
                                m_is_completes[room_index] = (bool)room["is_complete"];
                            }
                            if(keyval.Key == "is_message"){
                                m_is_messages[room_index] = (bool)room["is_message"];
                            }
                            if(keyval.Key == "message"){
                                m_messageJsons[room_index] =(JsonCollection)room["message"];
                            }
                            if(keyval.Key == "card_data"){
                                var cards = (JsonDictionary)room["card_data"];
                                // A missing card_id leaves 0, and a missing card_name leaves an
                                // empty name.
                                if(cards.ContainsKey("card_id")){
                                    m_CardIDs[room_index] = (int)cards["card_id"];
                                }
                                if(cards.ContainsKey("card_name")){
                                    m_charaName[room_index] = (string)cards["card_name"];
                                }

                            } 
                        }
                    }
                    // Order matters: setRoom and setIcon read m_RoomStatus, and setIcon also reads
                    // the card and flag arrays filled above.
                    setRoomStatus(room_index,m_is_roomEnable[room_index],m_is_new[room_index],m_is_completes[room_index]);    
                    setRoom(room_index);
                    setIcon(room_index);
                    setListener(room_index);
                }
            }
            // The shop is built even when m_rooms is null.
            setShop();

            yield break;
        }

        /// <summary>
        /// Tears down the objects of a previous build (the shop with its click listeners, every
        /// room clip and every icon) and allocates fresh ROOM_LIMIT-sized arrays. On the first call
        /// all of these are null, so only the allocation happens.
        /// </summary>
        private void ParamsInit(){
            if(m_mapshop != null){
                if(m_mapShopItem != null){
                    m_mapShopItem.ShopButton.onClick.RemoveAllListeners();
                    m_mapShopItem = null;
                }
                Destroy(m_mapshop);
                m_mapshop = null;
            }
            for(int ii = 0; ii < ROOM_LIMIT; ii++){
                if(m_mapMC != null)Destroy(m_mapMC[ii]);
                if(m_icons != null)Destroy(m_icons[ii]);
            }
            m_mapMC = null;
            m_RoomStatus = null;
            m_CardIDs = null;
            m_icons = null;
            m_charaName = null;
            m_is_roomEnable = null;
            m_is_new = null;
            m_is_completes = null;
            m_is_messages = null;
            m_messageJsons = null;

            m_mapMC = new GameObject[ROOM_LIMIT];
            m_RoomStatus = new RoomStatus[ROOM_LIMIT];
            m_CardIDs = new int[ROOM_LIMIT];
            m_icons = new GameObject[ROOM_LIMIT];
            m_charaName = new string[ROOM_LIMIT];
            m_is_roomEnable = new bool[ROOM_LIMIT];
            m_is_new = new bool[ROOM_LIMIT];
            m_is_completes = new bool[ROOM_LIMIT];
            m_is_messages = new bool[ROOM_LIMIT];
            m_messageJsons = new JsonCollection[ROOM_LIMIT];

        }
        /// <summary>
        /// Rebuilds the screen at most once at a time: the flag blocks re-entry until
        /// ViewReloadFinalize clears it.
        /// </summary>
        private void ViewReloadInit(){
            if(!m_isViewReloading){
                m_isViewReloading = true;
                view.mapUIRootObj.SetActive(false);
                ParamsInit();
                StopCoroutine("ViewReload");
                StartCoroutine(ViewReload());
            }
        }
        /// <summary>
        /// Fetches the event state again under a loading modal and rebuilds as OnViewLoad does, but
        /// without the enter log, asset loads or button wiring. The opening choice is replaced by a
        /// direct unlock effect when a quest was added.
        /// </summary>
        private IEnumerator ViewReload(){
            Brirezo.Services.ModalService modalService = Or.DI.Container.Get<Brirezo.Services.ModalService>();
            modalService.OpenLoading();
            var response = engine.rpc.ObtainResponse();

            yield return engine.rpc.CallWait(Event16042201.Get(), response);
            JsonDictionary event_16042201 = (JsonDictionary)response.result;
 
            setEventStatus(event_16042201);
            if(m_is_add_quest){
                LWFef_release();
            }

            yield return StartCoroutine(MapTipsInit(event_16042201));
            view.mapUIRootObj.SetActive(true);

            RepairRate();
            modalService.CloseLoading();
            ViewReloadFinalize();
        }
        private void ViewReloadFinalize(){
            StopCoroutine("ViewReload");
            m_isViewReloading = false;
        }

        /// <summary>
        /// Requests the index and this event's LwfdatasEvent bundle, then yields one frame at a
        /// time until the request reports done.
        /// </summary>
        private IEnumerator loadAsset()
        {
            var req = new ParallelRequest();
            req.LoadIndex();
            req.LoadBundleAsync("LwfdatasEvent/16042201");
            req.Request();
            
            while (!req.isDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Same as loadAsset, for the EventImages bundle.
        /// </summary>
        private IEnumerator loadAssetImages()
        {
            var req = new ParallelRequest();
            req.LoadIndex();
            req.LoadBundleAsync("EventImages/16042201");
            req.Request();
            
            while (!req.isDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Creates the shop object at a fixed position and gives it one of three looks: closed and
        /// disabled; open and newly opened, with no new-item badge; or open and not new, with the
        /// badge shown only when items were added. The click listener is attached in every case,
        /// and OnClickShopButton rechecks whether the shop is open.
        /// </summary>
        private void setShop(){
            m_mapshop = (GameObject)Instantiate(view.mapShopPrefab);
            m_mapshop.transform.SetParent(view.mapUIrootRectT);
            m_mapshop.gameObject.GetComponentInChildren<RectTransform>().anchoredPosition3D = new Vector3(71.3f, -250.5f, 0.0f);
            m_mapShopItem = m_mapshop.GetComponent<mapShop>();
            m_mapShopItem.ShopButton.onClick.AddListener(OnClickShopButton);
            if(m_is_open_shop){
                if(m_is_open_shop_new){
                    m_mapShopItem.Init(isEnable:true,IsNew:true);
                    m_mapShopItem.setShopMC(true);
                    m_mapShopItem.setNewItemIcon(false);
                }else{
                    m_mapShopItem.Init(isEnable:true,IsNew:false);
                    m_mapShopItem.setShopMC(true);
                    if(m_is_shop_add_item){
                        m_mapShopItem.setNewItemIcon(true);
                    }else{
                        m_mapShopItem.setNewItemIcon(false);
                    }
                }
            }else{
                m_mapShopItem.Init(isEnable:false,IsNew:false);
            }
        }

        /// <summary>
        /// Passes the room index to the room's button set through Init, subscribes OnClickRoom to
        /// the set's ClickEvent, and wires every button of the set to the set's OnClick.
        /// </summary>
        private void setListener(int roomID){
            for(int ii = 0; ii < view.mapPointRoot.buttonSets[roomID].bts.Length; ii++){
                view.mapPointRoot.buttonSets[roomID].Init(roomID);
                view.mapPointRoot.buttonSets[roomID].ClickEvent += OnClickRoom;
                view.mapPointRoot.buttonSets[roomID].bts[ii].onClick.AddListener(view.mapPointRoot.buttonSets[roomID].OnClick);
            }
        }

        /// <summary>
        /// Spawns the character icon under the room's map point at its configured offset. A card id
        /// of 0 shows no character and no message mark, and the plate is shown for every status
        /// except NO_FIND.
        /// </summary>
        private void setIcon(int RoomId){
            m_icons[RoomId] = (GameObject)Instantiate(view.CharaIconPrefab);
            m_icons[RoomId].transform.SetParent(view.mapPointRoot.mapRectT[RoomId]);
            var offsetpos = view.mapPointRoot.mapPointInfos[RoomId].IconOffsetPosition;
            m_icons[RoomId].gameObject.GetComponentInChildren<RectTransform>().anchoredPosition3D = new Vector3(offsetpos.x, offsetpos.y, 0.0f);

            var chara = m_icons[RoomId].GetComponent<charaIcon>();
            chara.Init(RoomId,m_CardIDs[RoomId]);
            if(m_CardIDs[RoomId] != 0){
                chara.CharaIconInit(true,m_is_messages[RoomId],m_is_new[RoomId]);
            }else{
                chara.CharaIconInit(false,false,m_is_new[RoomId]);
            }

            var isRoomTalkIconActive = false;
            if(m_RoomStatus[RoomId] == RoomStatus.NO_FIND){
                isRoomTalkIconActive = false;
            }else{
                isRoomTalkIconActive = true;
            }
            chara.setPlate(isRoomTalkIconActive,isRoomTalkIconActive,RoomId);
        }
        /// <summary>
        /// Chooses one of four frames from two flags. OnClickRoom passes the message flag as isNew,
        /// so a room with an unread message lights the new-style frame.
        /// </summary>
        private void ChangeIconFrame(int RoomId,bool isON,bool isNew){
            var chara = m_icons[RoomId].GetComponent<charaIcon>();
            if(isNew){
                if(isON){
                    chara.ChangeCharaIconFrame(charaIcon.IconFrameStatus.LIGHT_ON_NEW);
                }else{
                    chara.ChangeCharaIconFrame(charaIcon.IconFrameStatus.LIGHT_OFF_NEW);
                }
            }else{
                if(isON){
                    chara.ChangeCharaIconFrame(charaIcon.IconFrameStatus.LIGHT_ON);
                }else{
                    chara.ChangeCharaIconFrame(charaIcon.IconFrameStatus.LIGHT_OFF);
                }
            }
        }

        /// <summary>
        /// isNew outranks completion: an enabled room that is both new and complete is FIND, not
        /// CLEAR. A room that is not enabled is NO_FIND whatever the other flags say.
        /// </summary>
        private void setRoomStatus(int RoomId, bool isRoomEnable ,bool isNew, bool isComplete){
            if(isRoomEnable){
                if(isNew){
                    m_RoomStatus[RoomId] = RoomStatus.FIND;
                }else{
                    if(isComplete){
                        m_RoomStatus[RoomId] = RoomStatus.CLEAR;
                    }else{
                        m_RoomStatus[RoomId] = RoomStatus.ENABLED;
                    }
                }
            }else{
                m_RoomStatus[RoomId] = RoomStatus.NO_FIND;
            }
        }

        /// <summary>
        /// A cleared room without a character gets no map clip, leaving its m_mapMC slot null.
        /// Otherwise the clip name joins the status with the room's style as two digits: style 3
        /// gives "find_03_MC" for FIND or ENABLED and "clear_on_03_MC" for CLEAR.
        /// </summary>
        private void setRoom(int RoomId){

            if(m_RoomStatus[RoomId] == RoomStatus.CLEAR && m_CardIDs[RoomId] == 0){
                return;
            }else{
            if(m_RoomStatus[RoomId] == RoomStatus.NO_FIND){
                m_mapMC[RoomId] = (GameObject)Instantiate(view.mapMC_notfindprefab);
            }else{
                m_mapMC[RoomId] = (GameObject)Instantiate(view.mapMCprefab);
            }
            
            m_mapMC[RoomId].transform.SetParent(view.mapPointRoot.mapRectT[RoomId]);
            m_mapMC[RoomId].gameObject.GetComponentInChildren<RectTransform>().anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);
            LWFPX mc = m_mapMC[RoomId].GetComponent<LWFPX>();
            
            string roomstyle = view.mapPointRoot.mapPointInfos[RoomId].roomStyle.ToString("D2");
            string mcrn = string.Empty;
            if(m_RoomStatus[RoomId] == RoomStatus.NO_FIND){
                mcrn = string.Format("nofind_{0}_MC",roomstyle);
            }else if(m_RoomStatus[RoomId] == RoomStatus.CLEAR){
                mcrn = string.Format("clear_on_{0}_MC",roomstyle);
            }else if(m_RoomStatus[RoomId] == RoomStatus.FIND||m_RoomStatus[RoomId] == RoomStatus.ENABLED){
                mcrn = string.Format("find_{0}_MC",roomstyle);
            }
            mc.setMovieClipName(mcrn);
            mc.Init();
            }
        }

        /// <summary>
        /// Ignored while the 0.3 s lock is held. A room with a character plays the click, lights
        /// its frame, makes the icon jump and opens the talk popup with room number id + 1 and a
        /// random message; closing the popup dims the frame and clears the message flag for this
        /// screen only. A room without a character goes to the special quest tab only when it is
        /// FIND or ENABLED, and NO_FIND and CLEAR rooms do nothing.
        /// </summary>
        private void OnClickRoom(int id){
            if(BTResetInit()){
                if(m_CardIDs[id] != 0){
                    Or.DI.Container.Get<SoundService>().Se.Play(Brirezo.Types.SystemSoundType.Codes.CLICK);
                    ChangeIconFrame(id,true,m_is_messages[id]);
                    var chara = m_icons[id].GetComponent<charaIcon>();
                    chara.CharaJumping();
                    string messtr = ChoiceMessage(id);
                    var args = new Event16042201_TalkPopupAction.Args(id + 1,m_CardIDs[id],m_charaName[id],messtr);
                    dispatcher.AddPopupAction<Event16042201_TalkPopupAction>(args,null,result =>
                    {
                        messtr = null;
                        ChangeIconFrame(id,false,false);
                        m_is_messages[id] = false;
                    });
                }else{
                    if(m_RoomStatus[id] == RoomStatus.ENABLED || m_RoomStatus[id] == RoomStatus.FIND){
                        Or.DI.Container.Get<SoundService>().Se.Play(Brirezo.Types.SystemSoundType.Codes.CLICK);
                        engine.userSettings.lastQuestMode = "quest";
                        engine.userSettings.currentQuestTab  = "special";
                        dispatcher.MoveAction<QuestAction>();
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the room has no message list or an empty one, the single
        /// entry when there is one, and otherwise a random entry: with 3 messages, Random.Range(0,
        /// 3) yields index 0, 1 or 2, because the int overload excludes the upper bound.
        /// </summary>
        private string ChoiceMessage(int _id){
            if(m_messageJsons[_id] != null){
                var test = new List<string>();
                test = m_messageJsons[_id].Select(a => (string)a).ToList();
                var num = test.Count;
                string[] teststr  = new string[num];
                if(num > 1){
                    var ii = 0;
                    foreach(var tr in test){
                        teststr[ii] = tr;
                        ii++;
                    }
                    var rnd = Random.Range(0,ii);
                    return teststr[rnd];
                }else{
                    return num > 0 ? test[0] : string.Empty;
                }
                
            }else{
                return string.Empty;
            }
        }

        /// <summary>
        /// Takes the click lock: returns true and starts the timer when the lock is free, false
        /// while it is held. The coroutine is started by name, so the string StopCoroutine can stop
        /// it.
        /// </summary>
        private bool BTResetInit(){
            if(!isClickBT){
                isClickBT = true;
                StopCoroutine("BTReset");
                StartCoroutine("BTReset");
                return true;
            }else{
                return false;
            }
        }
        /// <summary>
        /// Adds frame time until at least 0.3 s has passed, then releases the lock. Example: at 60
        /// fps this takes about 18 frames.
        /// </summary>
        private IEnumerator BTReset(){
            
            float timer = 0.0f;
            bool isTimer = true;
            while(isTimer)
            {
                timer += Time.deltaTime;
                if(timer >= 0.3f){
                    timer = 0.0f;
                    isTimer = false;
                }
                yield return null;
            }
            BTResetFinalize();
        }   
        private void BTResetFinalize(){
            StopCoroutine("BTReset");
            isClickBT = false;
        }

        private void RepairRate(){
            view.repair.setVal(m_repair_rate);
        }
        /// <summary>
        /// Plays the click and opens the shop only when the response said the shop is open;
        /// otherwise it only logs.
        /// </summary>
        private void OnClickShopButton(){
            if(m_is_open_shop){
                Or.DI.Container.Get<SoundService>().Se.Play(Brirezo.Types.SystemSoundType.Codes.CLICK);
                ShopInit();
            }else{
                Debug.Log("Shop Closing");
            }
        }
        /// <summary>
        /// Opens the shop popup; after a purchase it shows the returned point count and moves to
        /// this same action type again.
        /// </summary>
        private void ShopInit(){
            dispatcher.AddPopupAction<Event16042201ShopPopupAction>(null,null,result =>
            {
                var data = result as Event16042201ShopPopupAction.Result;
                if(data.isBought){
                    eventPointSet(data.quantity);
                    dispatcher.MoveAction<Event16042201Action>();
                }
            });
        }
        private void eventPointSet(int quantity){
            view.eventPointCount.number = quantity;
        }
        /// <summary>
        /// Sets the saved quest mode and tab so the quest screen opens on the special tab, as a
        /// click on a FIND or ENABLED room without a character does.
        /// </summary>
        private void OnClickQuestButton() {
            Or.DI.Container.Get<SoundService>().Se.Play(Brirezo.Types.SystemSoundType.Codes.CLICK);
            engine.userSettings.lastQuestMode = "quest";
            engine.userSettings.currentQuestTab  = "special";
            dispatcher.MoveAction<QuestAction>();
        }

        private void OnClickHomeButton(){
            dispatcher.MoveAction<MypageAction>();
        }
        private void OnClickHowToButton(){
            Or.DI.Container.Get<SoundService>().Se.Play(Brirezo.Types.SystemSoundType.Codes.CLICK);
            HowToInit();
        }

        /// <summary>
        /// Ignores the passed callback. Removes the clear effect, then shows the result popup with
        /// the completion data; when that closes, the completion flag is cleared and the clear
        /// screen removed. The unlock effect is not played on this path.
        /// </summary>
        public void OnClearPopupEffectComplete(System.Action _act){
            view.clear_popup.popupDelete();
            var args = new Event16042201ClearResultPopupAction.Args(m_complete);
            dispatcher.AddPopupAction<Event16042201ClearResultPopupAction>(args, null, _ => {
                m_IsCompleteAction = false;
                view.clear_popup.ScreenDelete();
            });
        }
        private void LWFef_release(){
            // Plays the quest-added unlock effect after 0.8 s; it closes itself at its last frame.
            // Nothing is done when it closes.
            Event16042201_EF1_PopupAction.Args args = new Event16042201_EF1_PopupAction.Args(LWFfileName:"sp_magicschool2016_release",MCName:"release_MC",isAutoDelete:true,waitTime:0.8f);
            dispatcher.AddPopupAction<Event16042201_EF1_PopupAction>(args,null,_=>
            {
                return;
            });
        }
        private void LWFef_popup(bool isIOS = true){
        }

    }
}
