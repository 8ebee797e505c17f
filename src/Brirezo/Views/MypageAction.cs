/*
 * Runs the home screen. On load it prepares the screen BGM and, outside the tutorial, may hand off
 * to GachaAction; otherwise ViewLoad builds the event and standard left-menu buttons, header, BGM
 * and background. It then runs either the large-boss season-close reward flow or a held secretary
 * voice, or goes on to Setup. Setup loads notices and branches on tutorial state; the normal path
 * shows posters one at a time, a maintenance countdown and an evaluation prompt. NoticeMoveWait
 * polls m_isPosterPopupOpen, m_isEvaluationPopupOpen and isViewMoved (set by OnViewMoved) before
 * animating notices. Button handlers share a 0.5 second lock through view.isButtonClick.
 */
using UnityEngine;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Models;
using Brirezo.Core;
using Or.Serialization;
using Or.DI;
using Brirezo.Commands;
using UniLinq;
using System;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Helpers;
using Brirezo.Views.Mypage;
using UniRx;
using DI = Or.DI;

namespace Brirezo.Views
{
    /// <summary>
    /// Action bound to MypageView; engine, dispatcher and view come from the base Action, and Unity
    /// messages such as OnApplicationPause, iTween completion names and name-based coroutines reach
    /// the private methods here.
    /// </summary>
    public class MypageAction : Brirezo.Core.Action<MypageView>
    {
        /// <summary>
        /// Carries the name of the view the user came from; OnViewLoad keeps it in m_args, and
        /// OnViewAdd passes prevViewName to the secretary voice choice, using an empty string when
        /// no Args were given.
        /// </summary>
        public class Args : ActionArgs
        {
            public readonly string prevViewName;

            public Args(string prevViewName)
            {
                this.prevViewName = prevViewName;
            }
        }

        /// <summary>
        /// Distance each menu panel travels in HideMenu and ShowMenu; the two use opposite signs,
        /// so the left menu goes -200 on x and then +200 on x, back to its start.
        /// </summary>
        private float m_distance = 200f;
        /// <summary>
        /// Duration in seconds shared by all six tweens in each direction.
        /// </summary>
        private float m_moveTime = 0.5f;

        /// <summary>
        /// Copied from engine.user.status and read again in NoticeLoadWait, OnGlobalItemUsed and
        /// OnGlobalRenameUsed, so the header shows the latest user data after those points.
        /// </summary>
        private UserStatus m_status;
        /// <summary>
        /// True once the hide tween has completed; ShowMenu does nothing unless it is set, and
        /// HideMenu does nothing while it is set.
        /// </summary>
        private bool m_isHide;
        /// <summary>
        /// True while a hide or show tween runs; both HideMenu and ShowMenu return early on it, so
        /// taps during an animation are ignored.
        /// </summary>
        private bool m_isMenuMove;

        /// <summary>
        /// Ids of the running events, reversed in place before their buttons are added.
        /// </summary>
        private List<int> m_NowEventMainIDs;

        /// <summary>
        /// Looked up in the DI container on every access rather than stored.
        /// </summary>
        private TutorialService tutorial
        {
            get { return DI.Container.Get<TutorialService>(); }

        }

        /// <summary>
        /// Keeps the args and status, waits for the screen BGM component to load with the
        /// dispatcher's event looks, then, outside the tutorial, checks gacha before building the
        /// page.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // The as cast leaves m_args null when the args are some other ActionArgs type.
            if (eventData.args != null)
            {
                m_args = eventData.args as Args;
            }

            m_status = engine.user.status;

            view.mypage_BGM.setUserStatus(m_status);
            yield return view.mypage_BGM.LoadWait(dispatcher.getEventLooksMypageBGM());

            if (!tutorial.standby && !tutorial.already) {
                var gachaCheckResult = new GachaCheckResult();
                yield return StartCoroutine(CheckGacha(gachaCheckResult));
                // Either a gacha is reported by the server or a first-login free draw is allowed;
                // yield break then ends loading, so ViewLoad never runs for this visit.
                if (gachaCheckResult.exists || gachaCheckResult.canDrawFreeWithFirstLogin)
                {
                    dispatcher.MoveAction<GachaAction>();
                    yield break;
                }
            }



            yield return StartCoroutine(ViewLoad());
        }

        /// <summary>
        /// Bundle path of the poster on show, copied by PosterOpen from m_poster_image_paths;
        /// PosterEnable shows nothing while it is empty.
        /// </summary>
        private string m_Image_path = string.Empty;
        /// <summary>
        /// Set by PosterRequests when the poster list is not empty and cleared after the last
        /// poster closes; it blocks NoticeMoveWait and EvaluationOpen.
        /// </summary>
        private bool m_isPosterPopupOpen;
        /// <summary>
        /// Set when the evaluation popup opens; only its callback clears it, when the result is
        /// missing or not evaluated.
        /// </summary>
        private bool m_isEvaluationPopupOpen;
        /// <summary>
        /// Set by OnViewMoved; NoticeMoveWait polls it each frame before the notice animation.
        /// </summary>
        private bool isViewMoved = false;
        private Args m_args;
        /// <summary>
        /// Server reply from CloseSeason; LargeBossCloseSeason reads its first entry with a
        /// non-null key.
        /// </summary>
        private JsonDictionary m_resLargeBossClose;
        /// <summary>
        /// Equipment id parsed from that key; 0 makes LargeBossCloseSeasonFinish skip its server
        /// call.
        /// </summary>
        private int m_largeboss_equipment_id;
        /// <summary>
        /// Poster list from Poster.Get; each entry is a dictionary with poster_id and an optional
        /// url.
        /// </summary>
        private JsonCollection m_postersInfo;
        /// <summary>
        /// Index of the poster on show, raised by the close button and reset to 0 after the last
        /// one; OnApplicationPause treats 0 as no poster being open.
        /// </summary>
        private int m_posterCount = 0;
	    /// <summary>
	    /// Paths indexed like m_postersInfo; entries whose poster_id is -1 or lower keep no path.
	    /// </summary>
	    private string[] m_poster_image_paths;
        /// <summary>
        /// Click subscription for the current poster's link button, disposed before a new one
        /// replaces it.
        /// </summary>
        private IDisposable m_posterButtonSubscription;
        /// <summary>
        /// Holder filled by CheckGacha, because an iterator method cannot return values or take out
        /// parameters.
        /// </summary>
        private class GachaCheckResult
        {
            public bool exists;
            public bool canDrawFreeWithFirstLogin;
        }
        /// <summary>
        /// Set once a countdown has started; OnApplicationPause only restarts MaintenanceTimer when
        /// it is true.
        /// </summary>
        private bool m_isMaintenanceTimer = false;
        /// <summary>
        /// Countdown component on the maintenance object; an earlier one is told to Quit before
        /// Init runs again.
        /// </summary>
        private maintenanceTimer m_mTimer;
        
        /// <summary>
        /// Builds the page in order: gate state, arrow, event buttons, standard buttons, header,
        /// BGM, background, then one of three endings. A dictionary reply from CloseSeason runs the
        /// reward flow; otherwise any eventAttains hold the secretary voice; only when neither
        /// applies does Setup run.
        /// </summary>
        private IEnumerator ViewLoad()
        {
            // ゲート状態の確認
            setLargeBossGate();

            var sound = DI.Container.Get<SoundService>();

            //フッターセットアップ
            view.arrow.Load("lwf/sp_arrow_quest_main.lwfdata/sp_arrow_quest_main");

            // Completion re-enables input that OnViewMoved turned off and advances the tutorial.
            view.secretary.SecretaryAnimationCompleteEvent += OnSecretaryAnimationComplete;

            if (!tutorial.standby && !tutorial.already) {
                // イベントボタンの追加
                m_NowEventMainIDs = EventHelper.getNowEventMainIDs();
                if (m_NowEventMainIDs != null) {
                    // Reverse works in place, so with ids [3, 7] the button for 7 is set before
                    // the one for 3.
                    m_NowEventMainIDs.Reverse();
                    foreach (var _event_id in m_NowEventMainIDs) {
                        // Each event's bundle is loaded and waited for before its button is made,
                        // one event at a time.
                        yield return StartCoroutine(LoadEventLwfBundle(_event_id));
                        //バッチ設定をあとで変更できるようにする用意
                        LeftMenuEventButton.EventButtonBadge badgeType = LeftMenuEventButton.EventButtonBadge.NONE;
                        // Badge is INFO when EventHelper flags the event, else NONE.
                        if (EventHelper.isEventBadge(_event_id)) {
                            badgeType = LeftMenuEventButton.EventButtonBadge.INFO;
                        }
                        var lmeb = view.leftMenu.SetEventButton(_event_id, badgeType);
                        lmeb.ButtonEvent += OnClickEventButton;
                    }
                }
            }

            //リストから標準ボタンの追加
            var menulist = view.leftMenu.getLeftButtonList();
            // Each standard button click goes through OnClickStandardLeftButton, which builds the
            // view and action names from the button name.
            foreach (var s in menulist)
            {
                var lmb = view.leftMenu.setStandardButton(m_status, s);
                lmb.StandardButtonEvent += OnClickStandardLeftButton;
            }

            //ヘッダーセットアップ
            view.headerMenu.Initialize(m_status, 0);

            // Cleared here so the first HideMenu is not blocked.
            m_isMenuMove = false;


            // BGMの追加と再生
            if (tutorial.standby) {
                //チュートリアル待機中はBGMを再生しない
            } else if (tutorial.already) {
                //チュートリアル終了直後はBGMを再生しない
            } else {
                // 共通部分再生
                yield return StartCoroutine(sound.InitializeBGM(SoundService.BGM_Iitialize_params.COMMON));
                // パーソナル部分再生
                if (m_status.bgm != string.Empty) {
                    // The personal track is loaded and added only when status.bgm is not empty.
                    yield return StartCoroutine(sound.loadEventBGM(m_status.bgm));
                    yield return StartCoroutine(sound.AddBGM(m_status.bgm));
                }
            }

            // 背景読み込み
            view.background.setUserStatus(m_status);
            yield return view.background.LoadWait(dispatcher.m_eventLooks);

            //大魔王討伐報酬
            var isSetup = true;
            // Only a dictionary result from CloseSeason starts the reward flow and skips Setup; a
            // null response or other result leaves isSetup true and falls through to the
            // eventAttains check.
            if (m_status.isLARGE_BOSS_RELEASE()) {
                var response = engine.rpc.ObtainResponse();
                yield return engine.rpc.CallWait(Commands.LargeBoss.CloseSeason(), response);
                if (response != null) {
                    JsonObject resJson = response.result;
                    if (resJson.IsDictionary) {
                        m_resLargeBossClose = (JsonDictionary)resJson;
                        view.secretary.setVoiceWait(true);
                        isSetup = false;
                        yield return StartCoroutine(LargeBossCloseSeason());
                    }
                }
            }

            // ユーザステータスにイベント称号があるならば、秘書ボイスを待機させる。
            if (isSetup && engine.user.status.eventAttains != null
                && engine.user.status.eventAttains.Count > 0) {
                // With event titles present, the secretary is loaded and its voice held, and Setup
                // is not started from this method.
                isSetup = false;
                yield return StartCoroutine(view.secretary.getSecretary());
                yield return view.secretary.LoadSecretaryImage();
                view.secretary.setVoiceWait(true);
            }

			if (isSetup) {
				yield return StartCoroutine(Setup());
			}
        }

        /// <summary>
        /// Loads the secretary, takes the first entry with a non-null key as the finished equipment
        /// and its id, then picks the save choice. If both equipment dictionaries exist and the
        /// level is 0 or lower, it saves with true. If both exist otherwise, it shows a choice
        /// popup and uses its isSave. If only current exists it uses false, if only temporarily
        /// exists it uses true, and if neither exists nothing happens.
        /// </summary>
        private IEnumerator LargeBossCloseSeason()
        {
            // 秘書ボイス
            yield return StartCoroutine(view.secretary.getSecretary());
            yield return view.secretary.LoadSecretaryImage();
            
            // 終了したシーズンの入手装備
            JsonDictionary FinishEquipment = null;
            foreach (KeyValuePair<string, JsonObject> kvp in m_resLargeBossClose)
            {
                if(kvp.Key != null){
                    FinishEquipment = (JsonDictionary)kvp.Value;
                    // The key must be decimal integer text; int.Parse throws FormatException
                    // otherwise.
                    m_largeboss_equipment_id = int.Parse(kvp.Key);
                    break;
                }
            }
            if(FinishEquipment != null){
                // 入手装備を取り出す
                JsonDictionary current_eq = null;
                JsonDictionary temporarily_eq = null;
                if(FinishEquipment.ContainsKey("current_equipment")){
                    current_eq = (JsonDictionary)FinishEquipment["current_equipment"];
                }
                if(FinishEquipment.ContainsKey("temporarily_equipment")){
                    temporarily_eq = (JsonDictionary)FinishEquipment["temporarily_equipment"];
                }
                if(current_eq!=null && temporarily_eq!=null){
                    // 取れた装備レベルが¥0以下だと、何も取れてない故。
                    //　2回目以降は取得こちらの処理に入る。
                    if(current_eq.ContainsKey("equipment_level") && (int)current_eq["equipment_level"] <= 0){
                        LargeBossCloseSeasonFinishInit(true);
                        yield break;
                    }
                    // 3度目以降！
                    // 新しく取った装備を2択させる演出
                    var args = new LargeBossCloseSeasonChoicePopupAction.Args(current_eq,temporarily_eq);
                    // The callback casts the popup result with as and reads isSave from it.
                    dispatcher.AddPopupAction<LargeBossCloseSeasonChoicePopupAction>(args, null, delegate(ActionResult r) {
                        var result = r as LargeBossCloseSeasonChoicePopupAction.Result;
                        LargeBossCloseSeasonFinishInit(result.isSave);
                    }, true,null);
                }else if(current_eq!=null && temporarily_eq == null){
                    // 初めて取った装備の場合。１度目
                    LargeBossCloseSeasonFinishInit(false);
                }else if(current_eq==null && temporarily_eq!=null){
                    // 2度目 新しく取った装備、1回目
                    LargeBossCloseSeasonFinishInit(true);
                }
            }
        }

        /// <summary>
        /// Turns input back on after OnViewMoved turned it off, then moves the tutorial to its next
        /// stage.
        /// </summary>
        public void OnSecretaryAnimationComplete()
        {
            engine.interactable = true;
            // チュートリアルを次のステージへ進める
            tutorial.OnCheckPoint();
        }

        /// <summary>
        /// 大魔王討伐報酬の装備解除(外す or 装備しておく)する流れ
        /// </summary>

        private void LargeBossCloseSeasonFinishInit(bool isSave)
        {
            // Starting by name lets the name-based StopCoroutine end an earlier run, so only one
            // LargeBossCloseSeasonFinish is active.
            StopCoroutine("LargeBossCloseSeasonFinish");
            StartCoroutine("LargeBossCloseSeasonFinish", isSave);
        }
        /// <summary>
        /// Sends the equipment id and the save choice to the server, then opens the reward popup
        /// with the returned dictionary.
        /// </summary>
        private IEnumerator LargeBossCloseSeasonFinish(bool isSave)
        {
            // 大魔王装備のFMT-ダンジョン装備データを更新
            if(m_largeboss_equipment_id != 0){
                var choice = engine.rpc.ObtainResponse();
                yield return engine.rpc.CallWait(Commands.LargeBoss.ChoiceFinishEquipmentSave(m_largeboss_equipment_id,isSave), choice);
                var finish_equip = (JsonDictionary)choice.result;
                
                // ポップアップ 大魔王討伐報酬入手
                var args = new LargeBossCloseSeasonPopupAction.Args(finish_equip);
                dispatcher.AddPopupAction<LargeBossCloseSeasonPopupAction>(args, null, null, true, null);
            }

        }

        /// <summary>
        /// 背景画像名の選択
        /// </summary>

        private string SelectBackground(JsonObject looks)
        {
            //echo'mypage'でそのまま
            if (!looks.IsCollection || tutorial.currentStage == 1) return "mypage";
            var looksList = (JsonCollection)looks;
            var backgroundJson = (JsonDictionary)looksList.FirstOrDefault(a=>(string)a["object_name"] == "backgroundImage");

            if (backgroundJson == null) return "mypage";

            return (string)backgroundJson["replacement_name"];
        }

        /// <summary>
        /// Sets sub-menu badges and loads notices, then runs one setup by tutorial state;
        /// NoticeMoveWait is started last but not waited on.
        /// </summary>
        private IEnumerator Setup()
        {   
            //右上メニューセットアップ
            setSubMenuInfo();

            yield return StartCoroutine(NoticeLoadWait());

            if (tutorial.standby) {
                yield return StartCoroutine(SetupWithTutorial());
            } 
            else if (tutorial.already) {
                yield return StartCoroutine(SetupWithTutorialAlready());
            } else {
                yield return StartCoroutine(SetupWithNormal());
            }

            // Not yielded; NoticeMoveWait waits for the popup flags and isViewMoved by itself.
            StartCoroutine(NoticeMoveWait());
        }

        private IEnumerator SetupWithTutorial() {
            // tutorial.Start runs before the secretary loads.
            tutorial.Start();
            // 教えてくれる人読み込み
            yield return StartCoroutine(view.secretary.LoadSecretary()); 
        }

        private IEnumerator SetupWithTutorialAlready() {
            // 教えてくれる人読み込み
            yield return StartCoroutine(view.secretary.LoadSecretary());
        }

        /// <summary>
        /// Posters, maintenance and evaluation are only handled when tutorial.exists is false.
        /// </summary>
        private IEnumerator SetupWithNormal() {
            // 教えてくれる人読み込み
            yield return StartCoroutine(view.secretary.LoadSecretary());
            // お知らせ読み込み
            if(!tutorial.exists){
                yield return StartCoroutine(InformationPoster());
                // メンテナンス情報読み込み
                yield return StartCoroutine(MaintenanceTimer());
                // 評価確認
                EvaluationOpen();
            }
        }
		/// <summary>
		/// Loads the player-level notices, then the other notices, then reads status again so the
		/// header's coin and emerald counts include any changes.
		/// </summary>
		private IEnumerator NoticeLoadWait()
        {
            // 通知関連の読み込みと、初期Show
            yield return StartCoroutine(view.mypage_Alert.setNotices_PlayerLv());
            yield return StartCoroutine(view.mypage_Alert.createNotices());

            //ユーザーステータスを取る
            m_status = engine.user.status;
            //ヘッダのコイン・エメラルド表示をアップデート
            view.headerMenu.Initialize(m_status, 0);
        }
        /// <summary>
        /// Waits for the poster flag, then the evaluation flag, then isViewMoved, one frame at a
        /// time, before the notice animation and the campaign check.
        /// </summary>
        private IEnumerator NoticeMoveWait()
        {
            //ポップアップが開いている場合、ポップアップが閉じるまで待機する
            while(m_isPosterPopupOpen){
                yield return null;
            }
            while (m_isEvaluationPopupOpen) {
                yield return null;
            }
            //キャラクターとお話するボタンを配置してアニメーション
            while(!isViewMoved){
                yield return null;
            }
            view.mypage_Alert.MoveNoticesAnimation();

            // メールボックスからのガチャチケット受取確認
            CampainBaloonWaitInit();
        }

        #region campain

        /// <summary>
        /// Does nothing unless the dispatcher reports the campaign badge; otherwise it restarts
        /// CampainBaloonWait by name so only one runs.
        /// </summary>
        private void CampainBaloonWaitInit()
        {
            if(!dispatcher.getIsMagicShopCampaignBadge()){
                return;
            }
            StopCoroutine("CampainBaloonWait");
            StartCoroutine("CampainBaloonWait");
        }

        /// <summary>
        /// Polls until the alert count is 0, then starts the balloon outside the tutorial.
        /// </summary>
        private IEnumerator CampainBaloonWait()
        {
            while(view.mypage_Alert.getAlertsCount() > 0) {
                yield return null;
            }
            // キャンペーン情報の読み込みと、初期Show
			if (tutorial.standby) {
				//チュートリアル待機中
			} else if (tutorial.already) {
				//チュートリアル終了直後
			} else {
				view.campain_baloon.Init();
			}

        }

        #endregion

        /// <summary>
        /// Opens the evaluation prompt only when no poster is open, the user is due an evaluation
        /// and the config allows it. Only a missing result or evaluated being false clears the flag
        /// and releases the held voice.
        /// </summary>
        private void EvaluationOpen() {
            //ポスターがあった時は、評価画面はポスターを閉じてからにする
            if (!m_isPosterPopupOpen && engine.user.evaluationOpen && engine.config.general.IS_EVALUATIONABLE) {
                m_isEvaluationPopupOpen = true;
                m_isPosterPopupOpen = false;
                dispatcher.AddPopupAction<EvaluationInductionAction>(null, null, delegate(ActionResult r) {
                    var res = r as EvaluationInductionAction.Result;
                    if (res == null || !res.evaluated) {
                        m_isEvaluationPopupOpen = false;
                        view.secretary.setVoiceWait(false);
                    }
                }, true, null);
            }
        }

        /// <summary>
        /// With a path set, the image is made transparent while its sprite is swapped, then opaque;
        /// with an empty path nothing changes.
        /// </summary>
        private void PosterEnable()
        {
            if (m_Image_path != string.Empty)
            {
                //表示するポスターの登録
                view.PosterObj.gameObject.SetActive (true);
                view.posterImage.color = new Color (1f, 1f, 1f, 0f);
                var asset = DI.Container.Get<AssetLoadService>();
                // The sprite comes from the bundle that PosterRequests already fetched for this
                // path.
                view.posterImage.sprite = asset.LoadBundleAsset<Sprite>(m_Image_path);
                view.posterImage.color = new Color (1f, 1f, 1f, 1f);
                view.posterImage.gameObject.SetActive (true);

            }

        }

        //ページ情報取得
        private IEnumerator InformationPoster()
        {
            // Hides the poster, shows loading, fetches the poster list, prefetches every bundle
            // and opens the first poster; the reply must be a JsonCollection for the cast.
            view.PosterObj.gameObject.SetActive(false);
            DI.Container.Get<ModalService>().OpenLoading(null);
            //お知らせポスター獲得
            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Poster.Get(), response);
            m_postersInfo = (JsonCollection)response.result;
            yield return StartCoroutine(PosterRequests());

            yield return StartCoroutine(PosterOpen());

            DI.Container.Get<ModalService>().CloseLoading(false);
        }
        
        /// <summary>
        /// Does nothing for a null or empty list. Otherwise it marks the poster popup open, holds
        /// the voice and sizes the path array to the list.
        /// </summary>
        private IEnumerator PosterRequests(){
			var result = m_postersInfo;
			if (result != null && result.Count > 0) {
				m_isPosterPopupOpen = true;
				DI.Container.Get<ModalService>().OpenLoading(null);

				int posterID = -1;
				int posterCount = 0;
                view.secretary.setVoiceWait(true);
                m_poster_image_paths = new string[result.Count];
		        // A bundle is loaded only when the poster_id is above -1; every entry increments
		        // posterCount, and the loop yields one frame per pass.
		        var isLoading = true;
		        while(isLoading)
		        {
		            posterID = (int)result[posterCount].dictionary["poster_id"];
		            if (posterID > -1) {
		                var image_path = string.Empty;
                        var req = new ParallelRequest();
                        req.LoadIndex(null);
                        string uriPlatform = string.Empty;
                        // EVERYONE picks the iOS path and folder, anything else the Android ones;
                        // poster 12 under EVERYONE loads "Poster_ios/12".
                        if (engine.config.general.AGE_REQUIREMENTS == AgeRequirements.EVERYONE) {
                            image_path = ImageHelper.GetiOSPosterPath((int)posterID);
                            uriPlatform = "ios";
                        } else {
                            image_path = ImageHelper.GetTorvatraPosterPath((int)posterID);
                            uriPlatform = "android";
                        }
                        string loadPath = "Poster_" + uriPlatform + "/" + posterID;

                        req.LoadBundleAsync(loadPath, null, false);
                        req.Request(null);
                        // Polled each frame, so bundles load one after another.
                        while(!req.isDone){
                            yield return null;
                        }
		                m_poster_image_paths[posterCount] = image_path;
		            }
		            posterCount++;
		            if(posterCount >= result.Count){
		                isLoading = false;
		            }
		            yield return null;
		        }
				DI.Container.Get<ModalService>().CloseLoading(false);
			}
        }
		/// <summary>
		/// Shows the poster at m_posterCount. An entry without poster_id shows nothing but still
		/// closes loading, and the link button stays hidden unless url is a non-empty string.
		/// </summary>
		private IEnumerator PosterOpen(){
			//ポスター表示順番
			int posterID = -1;
			var result = m_postersInfo;
			if (result != null && result.Count > 0) {
				DI.Container.Get<ModalService>().OpenLoading(null);

				if(!result[m_posterCount].dictionary.ContainsKey("poster_id")){
					//何もないので終了
				}else{
					posterID = (int)result[m_posterCount].dictionary["poster_id"];
	                m_Image_path = m_poster_image_paths[m_posterCount];

					if(m_posterButtonSubscription != null){
						m_posterButtonSubscription.Dispose();
						m_posterButtonSubscription = null;
					}
					view.PosterButton.gameObject.SetActive(false);
					if(result[m_posterCount].dictionary.ContainsKey("url")){
						if((string)result[m_posterCount].dictionary["url"] != string.Empty){
							view.PosterButton.gameObject.SetActive(true);
							// The previous subscription is disposed before a new one is added;
							// the handler reads m_posterCount at click time,
							// so it opens the url of whichever poster is current then.
							m_posterButtonSubscription = view.PosterButton.OnClickAsObservable().Subscribe(_ => {
								Application.OpenURL((string)result[m_posterCount].dictionary["url"]);
							});
						}
					}
					//表示するポスターの登録
					if(posterID > -1){
						PosterEnable();
						// The close handler is added only for the first poster; later posters
						// reuse it instead of stacking handlers.
						if(m_posterCount == 0){
							view.PosterHeader.closeButton.OnClickAsObservable().Subscribe(_ => {
								OnClickPosterCloseButton();
							});
						}
					}
				}
				DI.Container.Get<ModalService>().CloseLoading (false);
			}
			yield break;
        }

		// 表示するポスターがまだ残っている時はそちらを優先する処理
        private void OnClickPosterCloseButton(){
            // With 3 posters, closes one and two open the next; the third close makes
            // m_posterCount 3, equal to Count, so it resets to 0 and clears the poster flag.
            m_posterCount++;
			view.PosterObj.gameObject.SetActive(false);
            if (m_posterCount != m_postersInfo.Count) {
                //次のポスターを出現させるように処理
                StartCoroutine(PosterOpen());
            } else {
                m_posterCount = 0;
                // ポスターが全て表示が終了した際には、評価を確認する
                if (!engine.user.evaluationOpen) {
                    view.secretary.setVoiceWait(false);
                    m_isPosterPopupOpen = false;
                } else {
                    m_isPosterPopupOpen = false;
			        EvaluationOpen();
				}
            }
        }

        /// <summary>
        /// Unity pause callback. Once a countdown exists, resuming starts MaintenanceTimer again to
        /// fetch the remaining time. Resuming while no poster is indexed releases the held
        /// secretary voice.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (m_isMaintenanceTimer)
            {
                if (pauseStatus)
                {
                    StopCoroutine(MaintenanceTimer());
                }
                else
                {
                    StopCoroutine(MaintenanceTimer());
                    StartCoroutine(MaintenanceTimer());
                }
            }

            // 【バックグラウンド復帰】
            if (!pauseStatus)
            {
                // 【ポスターが開いていなければ】
                if (m_posterCount == 0)
                {
                    //ロード画面で保留中のボイスを再生する
                    view.secretary.setVoiceWait(false);
                }
            }
        }

        //メンテナンス情報取得
        private IEnumerator MaintenanceTimer()
        {   
            // Shows loading around a maintenance notice request, and the loading is closed on
            // every path.
            DI.Container.Get<ModalService>().OpenLoading(null);
            
            var res = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(General.GetMaintenanceNotification(), res);
            
            if (res != null)
            {
                // A false result hides the panel; any other result is read as seconds left.
                if (!(bool)res.result)
                {
                    view.maintenance.SetActive(false);
                }
                else
                {
                    int sec = (int)res.result;
                    // Only a positive count shows the panel, stops the earlier countdown, starts
                    // one for sec seconds and marks the timer active.
                    if (sec > 0)
                    {
                        view.maintenance.SetActive(true);
                        if (m_mTimer != null)
                        {
                            m_mTimer.Quit();
                        }

                        m_mTimer = view.maintenance.GetComponent<maintenanceTimer>();
                        m_mTimer.Init(sec);
                        m_isMaintenanceTimer = true;
                    }
                }
            }
            
            DI.Container.Get<ModalService>().CloseLoading(false);
        }

        /// <summary>
        /// Reads whether a gacha exists, and on first login also whether a free draw is allowed.
        /// </summary>
        private IEnumerator CheckGacha(GachaCheckResult result)
        {
            var res = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Commands.Gacha.Exists(), res);
            result.exists = (bool)res.result;

            if (m_status.isFirstLogin)
            {
                result.canDrawFreeWithFirstLogin = dispatcher.m_canGachaFree;
                // Cleared so later loads do not redirect again for the first-login draw.
                m_status.isFirstLogin = false;
            }
        }

        /// <summary>
        /// Sets the sub-menu badge when there is mail, a mission or a free gacha, and sets the
        /// gacha, mission and shop footer badges from the same dispatcher values. The shop badge
        /// stays off during the tutorial.
        /// </summary>
        private void setSubMenuInfo()
        {

            if(dispatcher.m_MailCount > 0 || dispatcher.m_MissionCount > 0 || dispatcher.m_canGachaFree)
            {
                view.setSubMenuInformation(true);
            }
            else
            {
                view.setSubMenuInformation(false);
            }

            //ガチャボタン
            if (dispatcher.m_canGachaFree)
            {
                view.footerMenu.setGachaInformation(true);
            }

            else
            {
                view.footerMenu.setGachaInformation(false);
            }

            //ミッションボタン
            if (dispatcher.m_MissionCount > 0)
            {
                view.footerMenu.setMissionInformation(true);
            }
            else
            {
                view.footerMenu.setMissionInformation(false);
            }

			if (!tutorial.standby && !tutorial.already) {
				//アイテムボタン
				if (dispatcher.m_itemShopHasNew) {
					view.footerMenu.setShopInformation(true);
				} else {
					view.footerMenu.setShopInformation(false);
				}
			} else {
				//なにもない時は通知なし
				view.footerMenu.setShopInformation(false);
			}
            
        }

        /// <summary>
        /// Gacha has no case in CheckInformation, so it only refreshes badges.
        /// </summary>
        private enum CheckInformationParams
        {
            None,
            Mail,
            Mission,
            ItemShop,
            Gacha,
        }
        /// <summary>
        /// Runs the matching update coroutine, then refreshes badges for any value except None.
        /// </summary>
        private IEnumerator CheckInformation(CheckInformationParams _param = CheckInformationParams.None)
        {
            switch (_param)
            {
                case CheckInformationParams.Mail: yield return StartCoroutine (UpdateMailBox()); break;
                case CheckInformationParams.Mission: yield return StartCoroutine (UpdateMission()); break;
                case CheckInformationParams.ItemShop: yield return StartCoroutine (UpdateItemShop()); break;
            }

            if (_param!=CheckInformationParams.None) {
                setSubMenuInfo();
            }
        }

        /// <summary>
        /// False when status is null; otherwise it is true only if HasEffect(501) is true.
        /// </summary>
        private bool CheckItemSoundTrack()
        {
            var ret = false;

            if(m_status != null) {
                if (m_status.HasEffect (501)) {
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Waits for the dispatcher's mail count update, then refreshes badges.
        /// </summary>
        private IEnumerator UpdateMailBox()
        {
            yield return dispatcher.setMailCountInit();
            setSubMenuInfo();
        }
        /// <summary>
        /// Waits for the dispatcher's mission count update, then refreshes badges.
        /// </summary>
        private IEnumerator UpdateMission()
        {
            yield return dispatcher.setMissionCount();
            setSubMenuInfo();
        }
        private IEnumerator UpdateItemShop()
        {
            // During the tutorial the shop check is skipped, and the badges are refreshed from the
            // existing flag.
            if (!tutorial.standby && !tutorial.already) {
                 yield return dispatcher.setShopHasNewInit();
            }
            setSubMenuInfo();
        }

        /// <summary>
        /// Adds listeners, shows the transmigration button when opened, plays the BGM, then plays
        /// the secretary voice with the previous view name.
        /// </summary>
        private void OnViewAdd()
        {
            // Listener
            SetListener();

            // Button
            view.footerMenu.transmigrationButton.gameObject.SetActive(engine.user.status.isTransmigrationOpened);

            //BGM再生
            var sound = DI.Container.Get<SoundService>();
            sound.Bgm.PlayMypageBGM ();

            // 教えてくれる人からのセリフを登録する
            // Secretary Default
            var prevView = string.Empty;
            if(m_args != null){
                prevView = m_args.prevViewName;
            }
            view.secretary.PlaySecretaryCardVoice(m_status,tutorial,prevView);
        }

        /// <summary>
        /// Starts the arrow, turns off input until the secretary animation completes, and locks
        /// scrolling in the tutorial. Setting isViewMoved then lets NoticeMoveWait go on.
        /// </summary>
        private void OnViewMoved()
        {
            //フッター矢印アニメーション
            view.arrow.AttachMovie("arrow_quest_main").GotoAndPlay(1);

            // タップ誘導が終了するまで入力させない
            engine.interactable = false;
            // フェードインアニメーションのみを最後に残す
            view.secretary.SecretaryFadeIn();

            // チュートリアル時の入力処理 
            if (tutorial.exists || tutorial.already) {
                view.leftMenuScroll.vertical = false;
                view.leftMenuScroll.horizontal = false;
            } else {
                // Only vertical is set here; horizontal keeps its current value.
                view.leftMenuScroll.vertical = true;
            }

            // 通知アニメーション開始
            isViewMoved = true;
        }

        /// <summary>
        /// A background tap runs ShowMenu and the company button runs HideMenu; each footer and
        /// header button is tied to its OnClick handler.
        /// </summary>
        private void SetListener()
        {
            // 背景タップすると移動する
            view.background.ClickEvent += () => { ShowMenu(); };

            // 教えてくれる人リスナ登録
            view.secretary.SetListener();
            

            // Button
            // click event
            view.headerMenu.companyButton.OnClickAsObservable().Subscribe(_ => HideMenu());


            view.footerMenu.collectionListButton.OnClickAsObservable().Subscribe(_ => OnClickCollectionListButton());


            view.footerMenu.gachaButton.OnClickAsObservable().Subscribe(_ => OnClickGachaButton());


            view.footerMenu.itemButton.OnClickAsObservable().Subscribe(_ => OnClickItemButton());

            view.footerMenu.missionButton.OnClickAsObservable().Subscribe(_ => OnClickMissionButton());

            view.footerMenu.shopButton.OnClickAsObservable().Subscribe(_ => OnClickShopButton());

            view.footerMenu.transmigrationButton.OnClickAsObservable().Subscribe(_ => OnClickTransmigrationButton());

            view.footerMenu.witchShopButton.OnClickAsObservable().Subscribe(_ => OnClickWitchShopButton());

            view.headerMenu.statusButton.OnClickAsObservable().Subscribe(_ => OnClickCompanyStatusButton());

            view.subMenuButton.OnClickAsObservable().Subscribe(_=>OnClickSubmenuButton());
        }

        /// <summary>
        /// Plays the BGM again when the player closes.
        /// </summary>
        private void OnBgmPlayerClose()
        {
            var sound = DI.Container.Get<SoundService>();
            sound.Bgm.PlayMypageBGM ();
        }

        /// <summary>
        /// Returns if already hidden or moving. The background tween moves by 0 and only carries
        /// the HideMenuCompleteHandler completion; the other panels move off by m_distance.
        /// </summary>
        private void HideMenu()
        {
            if (m_isHide) { return; }
            if (m_isMenuMove) { return; }
            m_isMenuMove = true;
            view.arrow.gameObject.SetActive(false);
            //背景移動
            iTween.MoveBy(view.gameObject,iTween.Hash("y",0f,"time",m_moveTime,"oncomplete","HideMenuCompleteHandler"));
            //左メニュー移動
            iTween.MoveBy(view.leftMenu.gameObject,iTween.Hash("x",-m_distance,"time",m_moveTime));
            //上部メニュー移動
            iTween.MoveBy(view.headerMenu.gameObject,iTween.Hash("y",m_distance,"time",m_moveTime));
            //所持アイテム移動
            iTween.MoveBy(view.resource,iTween.Hash("y",m_distance,"time",m_moveTime));
            //フッターメニュー移動
            iTween.MoveBy(view.footerMenu.gameObject,iTween.Hash("y",-m_distance,"time",m_moveTime));
            //サブメニュー移動
            iTween.MoveBy(view.subMenuButton.gameObject, iTween.Hash("y", -m_distance, "time", m_moveTime));

        }

        /// <summary>
        /// Mirror of HideMenu with signs reversed, finishing through ShowMenuCompleteHandler.
        /// </summary>
        private void ShowMenu()
        {
            if (!m_isHide) { return; }
            if (m_isMenuMove) { return; }
            m_isMenuMove = true;
            //背景移動
            iTween.MoveBy(view.gameObject,iTween.Hash("y",0f,"time",m_moveTime,"oncomplete","ShowMenuCompleteHandler"));
            //左メニュー移動
            iTween.MoveBy(view.leftMenu.gameObject,iTween.Hash("x",m_distance,"time",m_moveTime));
            //上部メニュー移動
            iTween.MoveBy(view.headerMenu.gameObject,iTween.Hash("y",-m_distance,"time",m_moveTime));
            //所持アイテム移動
            iTween.MoveBy(view.resource,iTween.Hash("y",-m_distance,"time",m_moveTime));
            //フッターメニュー移動
            iTween.MoveBy(view.footerMenu.gameObject,iTween.Hash("y",m_distance,"time",m_moveTime));
            //サブメニュー移動
            iTween.MoveBy (view.subMenuButton.gameObject, iTween.Hash("y", m_distance, "time", m_moveTime));

        }

        /// <summary>
        /// Marks the menu hidden, ends the move and hides all campaign balloons.
        /// </summary>
        private void HideMenuCompleteHandler()
        {
            
            m_isHide = true;
            m_isMenuMove = false;
            view.campain_baloon.SetActive_All(false);
        }

        /// <summary>
        /// Shows the arrow again, marks the menu shown, ends the move and shows the balloons.
        /// </summary>
        private void ShowMenuCompleteHandler()
        {
            
            view.arrow.gameObject.SetActive(true);
            m_isHide = false;
            m_isMenuMove = false;
            view.campain_baloon.SetActive_All(true);
        }

        /// <summary>
        /// Arms the lock even when nothing is shown, then opens the effect popup only for effects
        /// whose image_name is not empty.
        /// </summary>
        public void OnClickCompanyStatusButton()
        {
            if(view.isButtonClick){return;}
            setIsButtonClick();


            if (m_status.effects.Count == 0) {
                return;
            }

            var list = m_status.effects.Where(i => !string.IsNullOrEmpty(i["image_name"].ToString())).ToList();
            if (list.Count == 0) {
                return;
            }
            
            var args = new TimeLimitItemEffectAction.Args(list);
            dispatcher.AddPopupAction<TimeLimitItemEffectAction>(args, null, null, true, null);
            
        }

        /// <summary>
        /// A button named "Quest" moves to "QuestView" with "QuestAction". It checks the lock but
        /// does not arm it.
        /// </summary>
        public void OnClickStandardLeftButton(string _Name,bool _isTutorialButton = false)
        {
            
            if(view.isButtonClick){return;}
            if(_isTutorialButton){
                tutorial.OnClick();
            }
            
            var nextView = _Name+"View";
            var nextAction = _Name+"Action";
            dispatcher.MoveView(nextView,nextAction,null);
        }

        /// <summary>
        /// Moves to the event view only when EventHelper.enableEvent is set and the id is not 0.
        /// </summary>
        private void OnClickEventButton(int _id) 
        {
            if (view.isButtonClick) {
                return;
            }
            setIsButtonClick();

            if(EventHelper.enableEvent && _id != 0){
                dispatcher.MoveEventView(_id);
            }
        }

        /// <summary>
        /// Like the handlers below, it returns while the lock is set, arms it, then opens a popup
        /// or moves to another action.
        /// </summary>
        public void OnClickItemButton()
        {
            if(view.isButtonClick){return;}
            
            setIsButtonClick();
            dispatcher.AddPopupAction<ItemAction>(null, null, null, true, null);
        }

        public void OnClickMissionButton()
        {
            
            if(view.isButtonClick){return;}
            
            setIsButtonClick();
            // The tutorial is notified before the popup opens.
            tutorial.OnClick();
            dispatcher.AddPopupAction<MissionAction>(null, null, null, true, null);
        }

        public void OnClickCollectionListButton()
        {
            
            if(view.isButtonClick){return;}
            
            setIsButtonClick();
            dispatcher.MoveAction<LibraryAction>();
        }

        public void OnClickShopButton()
        {
            if(view.isButtonClick){return;}
            
            setIsButtonClick();
            dispatcher.AddPopupAction<ShopAction>(null, null, null, true, null);
        }
        public void OnClickWitchShopButton()
        {
            if (view.isButtonClick) {
                return;
            }
            setIsButtonClick();
            dispatcher.AddPopupAction<LargeBossShopAction>(null, null, null, true, null);
        }

        public void OnClickTransmigrationButton()
        {
            if(view.isButtonClick){return;}
            
            setIsButtonClick();
            dispatcher.MoveAction<TransmigrationAction>();
        }


        public void OnClickGachaButton()
        {
            if(view.isButtonClick){return;}
            
            setIsButtonClick();
            // The tutorial is notified before the move.
            tutorial.OnClick();
            dispatcher.MoveAction<GachaAction>();
        }

        public void OnClickSubmenuButton()
        {
            if(view.isButtonClick){return;}
            
            setIsButtonClick();
            dispatcher.AddPopupAction<MenuAction>(null, null, null, true, null);
        }

        /// <summary>
        /// Reads status again, updates header effects and plays the secretary's item reaction.
        /// </summary>
        public void OnGlobalItemUsed(int eventType)
        {
            m_status = engine.user.status;
            view.headerMenu.SetEffects(m_status, 0);

            StartCoroutine(view.secretary.UsedItem());
        }

        public void OnGlobalMissionReceive()
        {
            // Started without waiting; refreshes the mission count and badges.
            StartCoroutine(CheckInformation(CheckInformationParams.Mission));
        }

        public void OnGlobalGetMail()
        {
            // Started without waiting; refreshes the mail count and badges.
            StartCoroutine(CheckInformation(CheckInformationParams.Mail));
        }

        public void OnShopViewRemove()
        {
            // Rechecks the shop only when new items were flagged.
            if(dispatcher.m_itemShopHasNew)
            {
                StartCoroutine(CheckInformation(CheckInformationParams.ItemShop));
            }
        }

        public void OnGlobalRenameUsed()
        {
            // Reads status again so the header shows the new company name.
            m_status = engine.user.status;
            view.headerMenu.ChangeCompanyName(m_status);
        }




        public void OnClickResourceIndicator()
        {
            view.campain_baloon.BaloonClose();
        }

        /// <summary>
        /// Starts ButtonClickTimer, which holds the shared click lock.
        /// </summary>
        private void setIsButtonClick()
        {
            StopCoroutine(ButtonClickTimer());
            StartCoroutine(ButtonClickTimer());
        }

        /// <summary>
        /// Sets the lock, waits 0.5 seconds of scaled time and clears it: a click at 0 blocks
        /// handlers until 0.5.
        /// </summary>
        private IEnumerator ButtonClickTimer()
        {
            view.isButtonClick = true;
            yield return new WaitForSeconds(0.5f);
            view.isButtonClick = false;
        }

        /// <summary>
        /// The witch shop button is shown only when release, debut and event-open are all true; in
        /// every other case it is hidden.
        /// </summary>
        private void setLargeBossGate() {
            if (m_status.isLARGE_BOSS_RELEASE()) {
                //魔王戦のゲートがオープンしている
                //大魔王魔女のショップのオープンをオフしておく
                view.footerMenu.witchShopButton.gameObject.SetActive(false);
                if (m_status.isLARGE_BOSS_DEBUT() && m_status.isLARGE_BOSS_EVENT_OPEN()) {
                    // 大魔王デビュー挨拶を経由している
                    view.footerMenu.witchShopButton.gameObject.SetActive(true);
                }
            } else {
                view.footerMenu.witchShopButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Id 0 does nothing; id 7 loads "LwfdatasEvent/7" and polls each frame until done.
        /// </summary>
        private IEnumerator LoadEventLwfBundle(int eventID = 0)
        {   
            if (eventID != 0) {
                var request_LwfdatasEvent = new ParallelRequest();
                request_LwfdatasEvent.LoadIndex(null);
                request_LwfdatasEvent.LoadBundleAsync("LwfdatasEvent/" + eventID, null, false);
                request_LwfdatasEvent.Request(null);
                while(!request_LwfdatasEvent.isDone) {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Saves the user settings when the view is removed.
        /// </summary>
        private void OnViewRemove()
        {
            engine.userSettings.Save();
        }
    }
}
