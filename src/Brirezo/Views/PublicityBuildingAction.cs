/*
 * Drives one building screen in four modes picked by Args.type: "info", "levelup", "assign" and
 * "make". OnViewLoad fetches the building by id, then Initialized starts a chain of RPC callbacks
 * for the mode, and the load coroutine waits until the last step of that chain sets m_loaded.
 * m_publicityInfo, m_cards, the sort types and m_jobId are shared by the handlers. Every change
 * the user makes (assign, unassign, remove all, lock release, make) ends in TerritoryGetBuilding,
 * whose callback reloads the cards or the publicity data for the current mode. In assign mode,
 * m_clicked lets only one card or remove click be in flight at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Or.DI;
using Or.Serialization;
using Brirezo.Types;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Views.Territory;
using Brirezo.Components;

namespace Brirezo.Views
{
    /// <summary>
    /// 宣伝建造物確認画面アクション
    /// </summary>
    public class PublicityBuildingAction : Action<PublicityBuildingView>
    {
        /// <summary>
        /// Input for the screen: publicityInfo must hold current.building_id, because the load
        /// fetches the building by that id, and type selects the mode.
        /// </summary>
        public class Args : ActionArgs
        {
            public readonly JsonDictionary publicityInfo;
            public readonly string type;

            public Args(JsonDictionary publicityInfo, string type)
            {
                this.publicityInfo = publicityInfo;
                this.type = type;
            }
        }

        /// <summary>
        /// Outcome flag for whoever opened the screen; RemoveSelf is called here without one.
        /// </summary>
        public class Result : ActionResult
        {
            public bool success;

            public Result(bool success)
            {
                this.success = success;
            }
        }

        /// <summary>
        /// Set first thing in OnViewLoad; nearly every method reads the mode or the building id
        /// through it, so none of them can run before the load.
        /// </summary>
        private Args m_args;

        //ユーザ情報
        private UserStatus m_status = null;

        //説明が格納されている
        private JsonDictionary m_wordInfo = null;

        //宣伝建造物情報
        private JsonDictionary m_publicityInfo = null;

        //宣伝建造物物情報
        private JsonDictionary m_publicityObject = null;

        //所持カード一覧
        private JsonCollection m_cardsInfo = null;

        //所持カード一覧（カード型配列）
        private Card[] m_cards = null;

        //職業帯ID
        private int m_jobId;

        //ソートタイプ
        private SortType m_sortType;

        //ソートタイプ
        private SortType m_publicitySortType = SortType.RARITY;

        //ソートの種類
        private SortType[] m_sortTypes = new SortType[]
        {
            SortType.LEVEL,
            SortType.RARITY,
            SortType.CARD_SEQ_ID,
            SortType.ASSIGN,
        };

        //宣伝ソートの種類
        private SortType[] m_publicitySortTypes = new SortType[]
        {
            SortType.RARITY,
            SortType.CARD_NAME
        };

        /// <summary>
        /// Supplies the saved sort type and job filter for the assign and make modes; it is fetched
        /// before Initialized because both modes read it there.
        /// </summary>
        private UserSettingsService m_setting = null;

        /// <summary>
        /// 読み込み完了判定
        /// </summary>
        private bool m_loaded;

        /// <summary>
        /// 押判定
        /// </summary>
        private bool m_clicked;

        /// <summary>
        /// 読み込み
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // Later lines use m_args without a null check, so the caller must pass an Args
            // instance.
            m_args = eventData.args as Args;

            var response = engine.rpc.ObtainResponse();
            // From here on, m_publicityInfo is the server's copy of the building, not the
            // dictionary passed in Args; every later RPC takes building_id from it, and
            // TerritoryGetBuilding replaces it after each change.
            yield return engine.rpc.CallWait(Commands.Territory.GetBuilding((string)m_args.publicityInfo["current"]["building_id"]), response);
            m_publicityInfo = (JsonDictionary)response.result;

            m_setting = Container.Get<UserSettingsService>();

            // Initialized only starts requests with callbacks and returns before any data arrives.
            Initialized();

            // Waits one frame at a time until the mode's last step sets m_loaded: the description
            // callback for info, onLevelupCompleteDelegate for levelup, onAssignCompleteDelegate
            // for assign, and OnComplete for make. A type outside these four starts no request, so
            // nothing sets the flag.
            while (!m_loaded)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 追加
        /// </summary>
        private void OnViewAdd()
        {
            view.closeButton.onClick.AddListener(() => { OnClickCloseButton(); });

            // The animated arrow is shown only in levelup mode; in every other mode it is hidden.
            if (m_args.type == "assign")
            {
                view.levelup.arrow.gameObject.SetActive(false);
            }
            else if (m_args.type == "levelup")
            {
                view.levelup.arrow.gameObject.SetActive(true);
                // Plays the named clip from its first frame on the arrow whose data SetLevelUpInfo
                // loads.
                view.levelup.arrow.AttachMovie("arrow_territory_main_MC", null).GotoAndPlay(1);
            }
            else
            {
                view.levelup.arrow.gameObject.SetActive(false);
            }
        }

        private void Initialized()
        {
            m_status = engine.user.status;
            view.DisabledObj();

            // Chains per mode: info fetches descriptions only; levelup makes no request here;
            // assign fetches all cards; make fetches the publicity data, then the descriptions,
            // then the cards.
            switch (m_args.type)
            {
                case "info":
                    TerritoryGetPublicityDescription();
                    break;
                case "levelup":
                    SetLevelUpInfo();
                    break;
                case "assign":
                    CardBoxGetCardsAll();
                    break;
                case "make":
                    // The delegates are set before any request, so they are already in place when
                    // the make chain later calls Initilize on the view.
                    view.publicityMake.onCompletePublicityMakeDelegate = () => { OnComplete(); };
                    view.publicityMake.onFilterCompleteDelegate = () => { };

                    // The setting is stored as an int and cast back to SortType; the job filter is
                    // saved separately for publicity and for assign.
                    m_publicitySortType = (SortType)m_setting.cardSortTypePublicity;
                    m_jobId = m_setting.cardFilterJobIdPublicity;

                    TerritoryGetPublicity();
                    break;
            }
        }

        /// <summary>
        /// アクション：宣伝建造物形態情報取得
        /// </summary>
        private void TerritoryGetPublicityDescription(bool flg = false)
        {
            // Picks the callback: info mode always gets the detail callback; in other modes flg
            // false is the first load and flg true the refresh after a building update.
            if (m_args.type == "info")
            {
                engine.rpc.Call(Commands.Territory.GetPublicityDescription(), OnRpcTerritoryGetPublicityDescriptionInfo);
            }
            else if(!flg)
            {
                engine.rpc.Call(Commands.Territory.GetPublicityDescription(), OnRpcTerritoryGetPublicityDescriptionEtc);
            }
            else
            {
                engine.rpc.Call(Commands.Territory.GetPublicityDescription(), OnRpcTerritoryGetPublicityDescriptionUpdate);
            }
        }

        /// <summary>
        /// 宣伝建造物形態情報取得レスポンス情報(詳細画面)
        /// </summary>
        /// <param name="result">レスポンスデータ</param>
        private void OnRpcTerritoryGetPublicityDescriptionInfo(JsonObject result)
        {
            view.info.SetPublicityInfo(m_publicityInfo, (JsonDictionary)result);
            view.info.gameObject.SetActive(true);
            m_loaded = true;
        }

        /// <summary>
        /// 宣伝建造物形態情報取得レスポンス情報(詳細画面以外)
        /// </summary>
        /// <param name="result">レスポンスデータ</param>
        private void OnRpcTerritoryGetPublicityDescriptionEtc(JsonObject result)
        {
            // Only make mode continues on to the card list; the descriptions are stored for
            // SetPublicityMakeInfo.
            m_wordInfo = (JsonDictionary)result;
            if (m_args.type == "make")
            {
                CardBoxGetCardsAll();
            }
        }

        /// <summary>
        /// 宣伝建造物形態情報取得レスポンス情報(再取得)
        /// </summary>
        /// <param name="result">レスポンスデータ</param>
        private void OnRpcTerritoryGetPublicityDescriptionUpdate(JsonObject result)
        {
            m_wordInfo = (JsonDictionary)result;
            // The refresh path calls the Card[] overload, which reuses the cards already held in
            // m_cards instead of fetching them again.
            SetPublicityMakeInfo(m_cards);
        }

        /// <summary>
        /// レベルアップ情報セット
        /// </summary>
        private void SetLevelUpInfo()
        {
            view.levelup.gameObject.SetActive(true);
            view.levelup.arrow.Load("lwf/sp_arrow_territory_right.lwfdata/sp_arrow_territory_right");

            // The level-up button listener is added only once the view reports it is set up, so
            // the button cannot start an upgrade before that.
            view.levelup.onLevelupCompleteDelegate = () => 
            {
                view.levelup.button.onClick.AddListener(() => { OnClickLevelUpButton(); });
                m_loaded = true;
            };

            UserResource resource = engine.user.resource;

            view.levelup.InitializeSetting(m_publicityInfo, resource, m_status);
        }

        /// <summary>
        /// ボタンクリック(レベルアップ)
        /// </summary>
        private void OnClickLevelUpButton()
        {
            TerritoryUpgradeBuilding();
        }

        /// <summary>
        /// アクション：建物をレベルアップ
        /// </summary>
        private void TerritoryUpgradeBuilding()
        {
            // Upgrades to the level in next.level of the building info; the response handler
            // closes the screen without reading the result.
            engine.rpc.Call(Commands.Territory.UpgradeBuilding((string)m_publicityInfo["current"]["building_id"], (int)m_publicityInfo["next"]["level"]), OnRpcTerritoryUpgradeBuilding);
        }

        /// <summary>
        ///  建物をレベルアップレスポンス
        /// </summary>
        /// <param name="result">レスポンス</param>
        private void OnRpcTerritoryUpgradeBuilding(JsonObject result)
        {
            RemoveSelf();
        }

        /// <summary>
        /// アクション：宣伝情報を取得
        /// </summary>
        private void TerritoryGetPublicity(bool flg = false)
        {
            // flg false is the first load in make mode; flg true is the refresh after
            // TerritoryGetBuilding.
            if (!flg)
            {
                engine.rpc.Call(Commands.Territory.GetPublicity(), OnRpcTerritoryGetPublicity);
            }
            else
            {
                engine.rpc.Call(Commands.Territory.GetPublicity(), OnRpcTerritoryGetPublicityUpdate);
            }
        }

        /// <summary>
        /// アクション：宣伝情報を取得レスポンス
        /// </summary>
        /// <param name="result">レスポンスデータ</param>
        private void OnRpcTerritoryGetPublicity(JsonObject result)
        {
            m_publicityObject = (JsonDictionary)result;
            // Next step of the first make chain: descriptions, then the cards.
            TerritoryGetPublicityDescription();
        }

        /// <summary>
        /// アクション：宣伝情報を取得レスポンス(再取得)
        /// </summary>
        /// <param name="result">レスポンスデータ</param>
        private void OnRpcTerritoryGetPublicityUpdate(JsonObject result)
        {
            m_publicityObject = (JsonDictionary)result;
            // Refresh chain in make mode: building, then publicity data, then descriptions, then
            // the view is rebuilt with the cards already held.
            TerritoryGetPublicityDescription(true);
        }

        /// <summary>
        /// 宣伝建造物作成情報セット
        /// </summary>
        /// <param name="cardsInfo">カード情報</param>
        private void SetPublicityMakeInfo(JsonCollection cardsInfo)
        {
            m_cardsInfo = cardsInfo;

            view.publicityMake.gameObject.SetActive(true);

            // Shows the nickname form unless the user has renamed the company; for example,
            // nickname Taro and not renamed gives "Taroさんの会社".
            view.publicityMake.companyName.text = !m_status.isRenamed ? string.Format("{0}さんの会社", m_status.nickName) : m_status.companyName;
            // The Card array is kept in m_cards, which the filter handler and the refresh path
            // both reuse.
            m_cards = ModelHelper.GetArray<Card>(m_cardsInfo);
            view.publicityMake.Initilize(m_wordInfo, m_publicityObject, m_cards, m_publicitySortType, m_jobId);
        }

        /// <summary>
        /// 宣伝建造物作成情報セット(再取得)
        /// </summary>
        /// <param name="cards">カード型配列</param>
        private void SetPublicityMakeInfo(Card[] cards)
        {
            // The trailing true tells the view this is a refresh; the m_cards field is passed, not
            // the parameter.
            view.publicityMake.Initilize(m_wordInfo, m_publicityObject, m_cards, m_publicitySortType, m_jobId, true);
        }

        /// <summary>
        /// 宣伝建造物作成情報配置完了
        /// </summary>
        private void OnComplete()
        {
            // The make-mode listeners are attached once the view reports its layout is done, and
            // only then does loading end.
            SetPublicityMakeListener();
            m_loaded = true;
        }

        /// <summary>
        /// 宣伝建造物作成情報のリスナー登録
        /// </summary>
        private void SetPublicityMakeListener()
        {
            PublicityMake make = view.publicityMake;

            //カード選択
            make.cardBoxList.ClickIconEvent += icon => { SetPublicityChara(icon); };

            make.cardBoxList.ClickFilterButtonEvent += button => { OnClickFilterButtonPublicityMake(); };

            //プレビューボタン
            make.previewButton.onClick.AddListener(() => { OnClickPreviewButton(); });

            //フレーズ変更ボタン
            make.phraseChangeButton.onClick.AddListener(() => { OnClickPhraseChangeButton(); });

            //おまかせ変更ボタン
            make.charaChangeButton.onClick.AddListener(() => { OnClickCharaChangeButton(); });

            //宣伝物作成ボタン
            make.publicityMakeButton.onClick.AddListener(() => { OnClickPublicityMakeButton(); });

            //フレーズ選択
            foreach (GameObject phraseButton in make.phraseButtons)
            {
                // The local copy gives each listener its own button rather than the loop variable.
                GameObject selectButton = phraseButton;
                phraseButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { OnClickPhraseButton(selectButton); });
            }
        }

        /// <summary>
        /// キャラクター選択
        /// </summary>
        /// <param name="icon">選択したアイコン</param>
        private void SetPublicityChara(CardBoxIcon icon)
        {
            view.publicityMake.cardBoxList.Select(icon);
            // The character entries come from objects.character in the publicity data fetched in
            // this mode.
            JsonDictionary characterInfo = (JsonDictionary)m_publicityObject["objects"]["character"];
            view.publicityMake.SelectChara(icon.card, characterInfo);
        }

        /// <summary>
        /// ボタンクリック(フレーズ)
        /// </summary>
        private void OnClickPhraseButton(GameObject button)
        {
            PhraseButton phase = button.GetComponent<PhraseButton>();
            view.publicityMake.SelectWord(phase.wordInfo, phase.wordSuffixInfo);
        }

        /// <summary>
        /// ボタンクリック(プレビュー)
        /// </summary>
        private void OnClickPreviewButton()
        {
            PublicityMake make = view.publicityMake;

            // Opens a preview with the current character, phrase and suffix selections.
            PublicityPreviewAction.Args args = new PublicityPreviewAction.Args(make.selectCharaInfo, make.selectWordInfo, make.selectWordSuffixInfo);

            dispatcher.AddPopupAction<PublicityPreviewAction>(args);
        }

        /// <summary>
        /// ボタンクリック(フレーズ変更)
        /// </summary>
        private void OnClickPhraseChangeButton()
        {
            PublicityMake make = view.publicityMake;

            //フレーズ選択枠を表示
            make.phraseBoxList.SetActive(true);

            make.cardBoxList.gameObject.SetActive(false);

            //おまかせ変更ボタンを表示
            make.charaChangeButton.gameObject.SetActive(true);

            //フレーズ変更ボタンを非表示
            make.phraseChangeButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// ボタンクリック(おまかせ変更)
        /// </summary>
        private void OnClickCharaChangeButton()
        {
            PublicityMake make = view.publicityMake;

            //キャラクター選択枠を表示
            make.phraseBoxList.SetActive(false);

            make.cardBoxList.gameObject.SetActive(true);

            //おまかせ変更ボタンを非表示
            make.charaChangeButton.gameObject.SetActive(false);

            //フレーズ変更ボタンを表示
            make.phraseChangeButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// ボタンクリック(作成)
        /// </summary>
        private void OnClickPublicityMakeButton()
        {
            PublicityMake make = view.publicityMake;

            // The button stays disabled while the confirmation popup is open and is enabled again
            // when the popup closes.
            make.publicityMakeButton.interactable = false;

            PublicityMakeComfirmationAction.Args args = new PublicityMakeComfirmationAction.Args(make.selectCharaInfo, make.selectWordInfo, make.selectWordSuffixInfo);

            dispatcher.AddPopupAction<PublicityMakeComfirmationAction>(args, null, (r) =>
            {
                var result = r as PublicityMakeComfirmationAction.Result;
                make.publicityMakeButton.interactable = true;

                // Only a PublicityMakeComfirmationAction.Result leads to a refresh; its success
                // flag is not read, and closing the popup without a result refreshes nothing.
                if (result != null)
                {
                    TerritoryGetBuilding();
                }
            });
        }

        /// <summary>
        /// アサイン + 宣伝
        /// </summary>
        private void CardBoxGetCardsAll(bool flg = false)
        {
            // flg false is the first load, which builds the screen; flg true is the refresh after
            // a change, handled by UpdateAssign.
            if (!flg)
            {
                engine.rpc.Call(CardBox.GetCardsAll(), OnRpcCardBoxGetCardsAll);
            }
            else
            {
                engine.rpc.Call(CardBox.GetCardsAll(), UpdateAssign);
            }
        }

        /// <summary>
        /// カードボックス情報取得レスポンス
        /// </summary>
        /// <param name="result">レスポンスデータ</param>
        private void OnRpcCardBoxGetCardsAll(JsonObject result)
        {
            JsonCollection cardsInfo = (JsonCollection)result;
            m_cardsInfo = cardsInfo;

            //アサイン or 宣伝でボタンの処理を分ける
            if (m_args.type == "make")
            {
                SetPublicityMakeInfo(m_cardsInfo);
            }
            else
            {
                SetAssignInitilize();
            }
        }

        /// <summary>
        /// アサイン情報セット
        /// </summary>
        private void SetAssignInitilize()
        {
            // The card array is kept for the filter handler and for OnClickCardBoxIcon.
            m_cards = ModelHelper.GetArray<Card>(m_cardsInfo);

            //ソートタイプ・職業帯を取得
            m_sortType = (SortType)m_setting.cardSortTypeTerritoryAssign;
            m_jobId = m_setting.cardFilterJobIdTerritoryAssign;

            view.assign.gameObject.SetActive(true);

            // This delegate ends loading and clears m_clicked. The remove-all button is enabled
            // only while the building has assigned cards, and the delegate closes the loading
            // modal that the lock flow opens.
            view.assign.onAssignCompleteDelegate = () =>
            {
                m_loaded = true;
                m_clicked = false;
                JsonCollection assignCards = (JsonCollection)m_publicityInfo["assign_cards"];
                if (assignCards.Count == 0)
                {
                    view.allRemoveButton.interactable = false;
                }
                else
                {
                    view.allRemoveButton.interactable = true;
                }
                Container.Get<ModalService>().CloseLoading();
            };

            // The slot items are created before SetAssignListener, which walks over them to attach
            // the remove and lock listeners.
            view.assign.createAssignCharacterItems();

            SetAssignListener();

            // Called last, after the delegate and the listeners are in place.
            view.assign.SetAssignCharaList(m_cards, m_publicityInfo, m_sortType, m_jobId);
        }

        /// <summary>
        /// アサイン情報更新
        /// </summary>
        private void UpdateAssign(JsonObject result)
        {
            // Refetched cards replace the held ones; the saved sort and job filter are reused, and
            // true marks a refresh.
            m_cardsInfo = (JsonCollection)result;
            m_cards = ModelHelper.GetArray<Card>(m_cardsInfo);
            view.assign.SetAssignCharaList(m_cards, m_publicityInfo, m_sortType, m_jobId, true);
        }

        /// <summary>
        /// ボタンリスナー登録(アサイン)
        /// </summary>
        private void SetAssignListener()
        {
            //カード選択
            view.assign.cardBoxList.ClickIconEvent += icon => { OnClickCardBoxIcon(icon); };

            //フィルターボタン
            view.assign.cardBoxList.ClickFilterButtonEvent += obj => { OnClickFilterButton(); };

            //削除ボタン
            foreach (AssignCharacter item in view.assign.getAssignCharacterItems())
            {
                // The slot's own GameObject is captured so the remove handler can read the
                // AssignCharacter on it.
                GameObject button = item.gameObject;
                item.removeButton.onClick.AddListener(() => { OnClickRemoveButton(button); });
                item.lockButton.onClick.AddListener(() => { OnClickLockButton(); });
            }

            //全削除ボタン
            view.allRemoveButton.onClick.AddListener(() => { OnClickAllRemoveButton(); });
        }

        /// <summary>
        /// ボタンクリック(カード)
        /// </summary>
        private void OnClickCardBoxIcon(CardBoxIcon icon)
        {
            // m_clicked is cleared only by onAssignCompleteDelegate or when no slot is free, so a
            // second click is ignored until the view finishes updating.
            if (m_clicked)
            {
                return;
            }
            else
            {
                m_clicked = true;
            }

            //アサインした時にボタンを押せなくする
            icon.button.interactable = false;

            // The card goes into the first empty slot; for example, with slots 0 and 1 filled and
            // slot 2 empty, it is assigned at index 2. If every slot is full, the icon and the
            // guard are restored below.
            foreach(AssignCharacter item in view.assign.getAssignCharacterItems())
            {
                if (item.empty == true)
                {
                    StartCoroutine(TerritoryAssign(icon.card.cardSeqId, System.Array.IndexOf(view.assign.getAssignCharacterItems(),item), icon.card.cardId));
                    return;
                }
            }
            icon.button.interactable = true;
            m_clicked = false;
        }

        /// <summary>
        /// アクション：宣伝スタッフをアサイン
        /// </summary>
        /// <param name="cardSeqId">カードsubID</param>
        /// <param name="assignIndex">アサインの位置</param>
        /// <param name="cardId">カードID</param>
        private IEnumerator TerritoryAssign(long cardSeqId, int assignIndex, long cardId)
        {
            var response = engine.rpc.ObtainResponse();
            // Assigns the card at the chosen slot index, then loads the card's v019 voice clip and
            // plays it before refreshing the building.
            yield return engine.rpc.CallWait(Commands.Territory.assign((string)m_publicityInfo["current"]["building_id"], cardSeqId, false, assignIndex), response);
            yield return Container.Get<SoundService>().Voice.LoadVoiceWait(new int[] { (int)cardId }, new string[] { "v019" });
            Container.Get<SoundService>().Voice.Play((int)cardId, "v019");
            TerritoryGetBuilding();
        }

        /// <summary>
        /// ボタンクリック(削除)
        /// </summary>
        private void OnClickRemoveButton(GameObject button)
        {
            if (m_clicked)
            {
                return;
            }
            else
            {
                m_clicked = true;
            }

            var char_ = button.GetComponent<AssignCharacter>();
            // The guard stays set until the refreshed list reports completion.
            char_.removeButton.interactable = false;
            TerritoryUnassign(char_.card.cardSeqId);
        }

        /// <summary>
        /// アクション：宣伝スタッフをアサイン解除
        /// </summary>
        /// <param name="cardSeqId">カードsubID</param>
        private void TerritoryUnassign(long cardSeqId)
        {
            engine.rpc.Call(Commands.Territory.Unassign((string)m_publicityInfo["current"]["building_id"], cardSeqId), OnRpcTerritoryUnassign);
        }

        /// <summary>
        /// アクション：宣伝スタッフをアサイン解除レスポンス
        /// </summary>
        /// <param name="result">レスポンスデータ</param>
        private void OnRpcTerritoryUnassign(JsonObject result)
        {
            TerritoryGetBuilding();
            // Re-enabled as soon as the unassign response arrives; onAssignCompleteDelegate then
            // sets it again from the count of assigned cards.
            view.allRemoveButton.interactable = true;
        }

        /// <summary>
        /// ボタンクリック(全削除)
        /// </summary>
        private void OnClickAllRemoveButton()
        {
            // Disabled first; if no slot holds a card, it is enabled again and no request is sent.
            view.allRemoveButton.interactable = false;
            bool assigned = false;
            for(int i = 0; i < view.assign.getAssignCharacterItems().Length; i++)
            {
                if(!view.assign.getAssignCharacterItems()[i].empty)
                {
                    assigned = true;
                }
            }
            if(!assigned)
            {
                view.allRemoveButton.interactable = true;
            }
            else
            {
                TerritoryAssignAll();
            }
        }

        /// <summary>
        /// アクション：宣伝スタッフをアサイン解除
        /// </summary>
        private void TerritoryAssignAll()
        {
            // Sends AssignAll for this building with a null card list, then refreshes the
            // building.
            engine.rpc.Call(Commands.Territory.AssignAll((string)m_publicityInfo["current"]["building_id"], null), OnRpcTerritoryAssignAll);
        }

        /// <summary>
        /// アクション：宣伝スタッフをアサイン解除レスポンス
        /// </summary>
        /// <param name="result">レスポンスデータ</param>
        private void OnRpcTerritoryAssignAll(JsonObject result)
        {
            TerritoryGetBuilding();
        }

        /// <summary>
        ///枠解放ボタンクリック
        /// </summary>
        private void OnClickLockButton()
        {
            // The first popup callback closes this loading modal; the second opens it again and
            // refreshes, and onAssignCompleteDelegate closes it once the list is rebuilt.
            Container.Get<ModalService>().OpenLoading();
            TerritoryAssignLimitReleaseAction.Args args = new TerritoryAssignLimitReleaseAction.Args(m_publicityInfo);
            dispatcher.AddPopupAction<TerritoryAssignLimitReleaseAction>(args, (_) => { Container.Get<ModalService>().CloseLoading(); }, (_) => { Container.Get<ModalService>().OpenLoading();  TerritoryGetBuilding(); });
        }

        /// <summary>
        /// ボタンクリック(フィルター)
        /// </summary>
        private void OnClickFilterButton()
        {
            // Uses the assign sort list; decide removes the popup, applies the choice and plays
            // the tab sound, while cancel only removes the popup.
            CardFilterPopupAction.Args args = new CardFilterPopupAction.Args(m_sortTypes, m_sortType, m_jobId);
            dispatcher.AddPopupAction<CardFilterPopupAction>(args, (_) =>
            {
                CardFilterPopupAction filter = dispatcher.GetAction<CardFilterPopupAction>();
                filter.OnDecide += (sortType, filteringJobId) =>
                {
                    dispatcher.RemoveAction<CardFilterPopupAction>();
                    OnFilter(sortType, filteringJobId);
                    Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE);
                };
                filter.OnCancel += () =>
                {
                    dispatcher.RemoveAction<CardFilterPopupAction>();
                };
            });
        }

        /// <summary>
        /// ボタンクリック(フィルター・宣伝作成)
        /// </summary>
        private void OnClickFilterButtonPublicityMake()
        {
            // Same flow as the assign filter, but with the publicity sort list and sort type;
            // m_jobId is shared by both modes.
            CardFilterPopupAction.Args args = new CardFilterPopupAction.Args(m_publicitySortTypes, m_publicitySortType, m_jobId);
            dispatcher.AddPopupAction<CardFilterPopupAction>(args, (_) =>
            {
                CardFilterPopupAction filter = dispatcher.GetAction<CardFilterPopupAction>();
                filter.OnDecide += (sortType, filteringJobId) =>
                {
                    dispatcher.RemoveAction<CardFilterPopupAction>();
                    OnFilter(sortType, filteringJobId);
                    Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE);
                };
                filter.OnCancel += () =>
                {
                    dispatcher.RemoveAction<CardFilterPopupAction>();
                };
            });
        }

        /// <summary>
        /// フィルタリング完了
        /// </summary>
        /// <param name="sortType">ソートタイプ</param>
        /// <param name="jobId">帯</param>
        public void OnFilter(SortType sortType, int jobId)
        {
            // The job filter is always stored; the sort type goes to the field for the current
            // mode, and the held cards are passed to the view again.
            m_jobId = jobId;

            if (m_args.type == "assign")
            {
                m_sortType = sortType;
                view.assign.SetAssignCharaList(m_cards, m_publicityInfo, sortType, jobId, true);
            }
            else
            {
                m_publicitySortType = sortType;
                view.publicityMake.OnFilter(m_publicitySortType, jobId, m_cards);
            }
        }

        /// <summary>
        /// アクション：建物情報を取得
        /// </summary>
        public void TerritoryGetBuilding()
        {
            // After every change, the building is refetched; its callback then reloads the cards
            // for assign or the publicity data for make, and the other modes only store the new
            // info.
            engine.rpc.Call(Commands.Territory.GetBuilding((string)m_publicityInfo["current"]["building_id"]), OnRpcTerritoryGetBuilding);
        }

        /// <summary>
        /// アクション：建物情報を取得レスポンス
        /// </summary>
        /// <param name="result">レスポンスデータ</param>
        private void OnRpcTerritoryGetBuilding(JsonObject result)
        {
            JsonDictionary publicityInfo = (JsonDictionary)result;
            m_publicityInfo = publicityInfo;
            if (m_args.type == "assign")
            {
                CardBoxGetCardsAll(true);
            }
            else if(m_args.type == "make")
            {
                TerritoryGetPublicity(true);
            }
        }

        /// <summary>
        /// ボタンクリック(閉じる)
        /// </summary>
        private void OnClickCloseButton()
        {
            RemoveSelf();
        }
    }
}
