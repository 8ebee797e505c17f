/*
 * Runs a shooting mini-game screen. On load it preloads sounds, fetches the event state from the
 * server, wires the bow buttons, target images and header buttons, and switches off bows when
 * fewer than 10 or 30 glasses remain. Picking a bow enters select mode. Clicking a target image
 * sends a play request, then a fresh state request, then plays the arrow effect, a hit or miss
 * animation on that target, and a result popup. Confirming the popup resets the screen and reloads
 * the target images from the refreshed item list. m_currentBowId, m_currentTarget and m_isShooting
 * carry state across these callbacks, and m_playResult holds the play response until the popup
 * opens.
 */
using Or.DI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Views;
using Brirezo.Helpers;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;
using UniRx;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    public class SummerFes2015ShootingActioin : Action<SummerFes2015ShootingView>
    {
        /// <summary>
        /// Arguments the screen is opened with. OnPlay and OnGet overwrite quantity and itemList
        /// with server values, so after each shot these fields hold the latest state.
        /// </summary>
        public class Args : ActionArgs
        {
            public JsonObject itemList;
            public JsonObject bowList;
            public int quantity;

            public Args (JsonObject items, JsonObject bows, int glassQuantity)
            {
                itemList = items;
                bowList = bows;
                quantity = glassQuantity;
            }
        }

        /// <summary>
        /// Index into m_shootingTargets and m_shootingImages. The member order matches the left,
        /// center, right order both arrays are built in.
        /// </summary>
        private enum bowTarget
        {
            LEFT = 0,
            CENTER,
            RIGHT
        }

        /// <summary>
        /// -1 means no bow is chosen, 0 is the short bow and 1 the oowashi bow.
        /// OnClickShootingTarget ignores clicks while this is -1, and ResetShooting sets it back to
        /// -1.
        /// </summary>
        private int m_currentBowId = -1;
        private Or.UI.LWFPlayer[] m_shootingTargets;
        private ImageLazyLoader[] m_shootingImages;
        /// <summary>
        /// Play response kept from OnPlay until the target animation ends. StartShootingTargetAnime
        /// and OpenResultPopup read its "result" and "item" entries.
        /// </summary>
        private JsonObject m_playResult;
        private Args m_shootingData;
        /// <summary>
        /// bowTarget value of the clicked target, read by the later animation callbacks and by
        /// ResetShooting.
        /// </summary>
        private int m_currentTarget;
        /// <summary>
        /// True from a target click until the result popup is confirmed, so a second click during
        /// the request or the animations is ignored.
        /// </summary>
        private bool m_isShooting;
        /// <summary>
        /// Bow movie started by StartBowPickupAnime. ResetShooting plays its "return" label.
        /// </summary>
        private LWF.Movie m_currentBowMovie;
        /// <summary>
        /// Set when the load-time response is an error. OnViewAdd then skips its setup, because the
        /// target arrays below were never assigned.
        /// </summary>
        private bool m_isError;


        protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // `as` gives null if the args are of another type.
            m_shootingData = eventData.args as Args;

            // 弓の音とその他の音をロード
            var request = new ParallelRequest();
            request.LoadBundleAsync("Sounds/BattleSE", null, false);
            // Waits for the bundle load to finish before the sound effects are loaded.
            yield return request.RequestWait();

            // 射的で必要な音とりあえずここで全部ロードしちゃう。
            yield return Container.Get<SoundService>().Se.LoadAtPath(GetSoundPaths());

            var response = engine.rpc.ObtainResponse();
            // Load-time state fetch. Its "quantity" is the glass count used for the bow buttons
            // and the counter.
            yield return engine.rpc.CallWait(Event15073101.Get(), response);

            var resultJson = (JsonDictionary)response.result;

            // エラーチェック
            if(EventErrorChecker.CheckErrorIfOpenAlert(resultJson, OnErrorHandler)) {
                // Stops loading before any UI is wired; OnErrorHandler leaves the screen.
                m_isError = true;
                yield break;
            }

            // 射的対象のLwf.Buttonを保持しておく
            m_shootingTargets = GetLwfShootingTargets();

            // 射的ターゲットイメージのLazyLoader
            m_shootingImages = GetLazyLoaderItemImages();

            // 残りガラス数による弓ボタンの無効化
            SetBowButtonDisableMode((int)resultJson["quantity"]);

            // スタートボタン登録
            view.shortBowButton.OnClickAsObservable().Subscribe(_ => OnShortBowButton());
            view.oowashiBowButton.OnClickAsObservable().Subscribe(_ => OnOowashiBowButton());
            view.topButton.OnClickAsObservable().Subscribe(_ => OnClickTopButton());

            // PopupHeaderセットアップ
            view.popupHeader.ChangeLeftButton(PopupHeader.LeftButton.HOME);
            view.popupHeader.ChangeRightButton(PopupHeader.RightButton.MENU);
            view.popupHeader.homeButton.onClick.AddListener(OnClickHomeButton);

            // 射的画像クリック設定
            SetupOnClickShootingImages();

            // 射的演出イベント設定
            SetupShootingSoundEvent();

            // かき氷ガラス数設定
            view.glassQuantity.number = (int)resultJson["quantity"];

            // けしてください表示はじめは不可視
            view.selectTextImage.enabled = false;

            // blurBackgroundはじめは不可視
            view.blurBackground.enabled = false;

            // 射的BGMスタート
            var sound = Container.Get<SoundService>();
            sound.Bgm.Play("maintheme", false, 0, 0);
        }

        /// <summary>
        /// Sound effects preloaded for the shot. "_20030101", "_20030102", "_20030403" and
        /// "_20030406" are played by name in StartBowPickupAnime and SetupShootingSoundEvent.
        /// </summary>
        private string[] GetSoundPaths()
        {
            return new string[]{
                    SoundHelper.GetSePath("_20030101"), SoundHelper.GetSePath("_20030102"),
                    SoundHelper.GetSePath("_20030403"), SoundHelper.GetSePath("_20030406"),
                    SoundHelper.GetSePath("_30990100")
            };
        }

        /// <summary>
        /// Error callback shared by the load and both RPC callbacks. It moves to MypageAction and
        /// closes the alert.
        /// </summary>
        private void OnErrorHandler() {
            dispatcher.MoveAction<MypageAction>();
            Container.Get<ModalService>().CloseAlert();
        }

        #region UI設定

        /// <summary>
        /// Must keep the left, center, right order of GetLazyLoaderItemImages, because both arrays
        /// are indexed by the same target number.
        /// </summary>
        private Or.UI.LWFPlayer[] GetLwfShootingTargets() {
            return new Or.UI.LWFPlayer[]{view.leftTarget, view.centerTarget, view.rightTarget};
        }

        private ImageLazyLoader[] GetLazyLoaderItemImages() {
            return new ImageLazyLoader[]{view.leftImage, view.centerImage, view.rightImage};
        }

        /// <summary>
        /// Thresholds: below 10 switches off the short bow, below 30 the oowashi bow. For example,
        /// quantity 25 leaves the short bow usable and switches off the oowashi bow; quantity 5
        /// switches off both.
        /// </summary>
        private void SetBowButtonDisableMode(int quantity) {
            if(quantity < 10) {
                view.shortBowButton.enabled = false;
                view.shortBowButton.GetComponent<ImageSelector>().selectedKey = "off";
            }

            if(quantity < 30) {
                view.oowashiBowButton.enabled = false;
                view.oowashiBowButton.GetComponent<ImageSelector>().selectedKey = "off";
            }
        }

        private void OnClickTopButton() {
            dispatcher.MoveAction<SummerFes2015Action>();
        }

        private void OnClickHomeButton() {
            dispatcher.MoveAction<MypageAction>();
        }

        /// <summary>
        /// 射的ターゲットにクリックセットして
        /// </summary>
        private void SetupOnClickShootingImages() {
            // Each image's child Button forwards its clicks together with that image's loader.
            for(var i = 0; i < m_shootingImages.Length; i++) {
                // rayがRectTransformではなくMaskableGraphicを対象とするからButtonは苦肉の策だった、、、
                Button b = m_shootingImages[i].GetComponentInChildren<Button>();
                AddTargetButtonClick(b, m_shootingImages[i]);
            }
        }

        /// <summary>
        /// A separate method, so each listener captures its own target instead of the shared loop
        /// variable.
        /// </summary>
        private void AddTargetButtonClick(Button button, ImageLazyLoader target) {
            button.onClick.AddListener(() => {
                OnClickShootingTarget(target);
            });
        }

        /// <summary>
        /// Sound cues fired by frame events in the shootBowBase movies. They are registered once at
        /// load and serve every shot.
        /// </summary>
        private void SetupShootingSoundEvent() {
            view.shootBowBase.lwf.SetEventHandler("EventSeShowtbow1", (movie, button) => {
                Container.Get<SoundService>().Se.Play("_20030102", true);
            });

            view.shootBowBase.lwf.SetEventHandler("EventSeOowashi1", (movie, button) => {
                Container.Get<SoundService>().Se.Play("_20030403", true);
            });

            view.shootBowBase.lwf.SetEventHandler("EventSeOowashi2", (movie, button) => {
                Container.Get<SoundService>().Se.Play("_20030406", true);
            });
        }

        /// <summary>
        /// Identical to OnOowashiBowButton apart from bow id 0.
        /// </summary>
        private void OnShortBowButton() {
            ShootingSelectArrowStartAnime();
            StartShootingSelectMode();
            StartBowPickupAnime(0);
        }

        private void OnOowashiBowButton() {
            ShootingSelectArrowStartAnime();
            StartShootingSelectMode();
            StartBowPickupAnime(1);
        }

        private void StartShootingSelectMode() {
            view.shortBowButton.gameObject.SetActive(false);
            view.oowashiBowButton.gameObject.SetActive(false);
            view.selectTextImage.enabled = true;
            view.blurBackground.enabled = true;
            // Fades the blur overlay to full alpha over 0.3 seconds.
            iTween.ColorTo(view.blurBackground.gameObject, iTween.Hash("alpha",1,"time",0.3f));
        }

        /// <summary>
        /// bowId must be 0 or 1. Any other value leaves m_currentBowMovie unchanged, which is null
        /// before the first pick.
        /// </summary>
        private void StartBowPickupAnime(int bowId) {
            m_currentBowId = bowId;

            if(m_currentBowId == 0) {
                m_currentBowMovie = view.shortBowLwf["bow_shortbow_MC"].GotoAndPlay("start");
            }

            if(m_currentBowId == 1) {
                m_currentBowMovie = view.oowashiBowLwf["bow_oowashi_MC"].GotoAndPlay("start");
            }

            // 弓を手に取るアニメーション終了ハンドラ
            m_currentBowMovie.lwf.SetEventHandler("bowOpenAnimeEnd", (movie, button) => {
                // The handler removes itself so it fires once per pickup, then stops the bow movie
                // and plays the pickup sound.
                m_currentBowMovie.ClearEventHandler("bowOpenAnimeEnd");
                m_currentBowMovie.Stop();

                // 弓を手に取る効果音
                Container.Get<SoundService>().Se.Play("_20030101", true);
            });
        }

        #endregion

        #region 射的ロジック

        /// <summary>
        /// 射的ターゲットにアニメーションを行う
        /// </summary>
        private void ShootingSelectArrowStartAnime()
        {
            // Plays the "start" label of the arrow_select movie attached by SetupArrowSelect on
            // all three targets.
            for(var i = 0; i < m_shootingTargets.Length; i++) {
                m_shootingTargets[i]["arrow_select"].GotoAndPlay("start");
            }
        }

        /// <summary>
        /// 射的ターゲットのアイテム画像をクリックしたらサーバーと通信<br/>
        /// ユーザーの操作防止はリザルトポップアップが閉じられるまで。
        /// </summary>
        /// <param name="target">クリックされた射的ターゲットの<see cref="ImageLazyLoader"/></param>
        private void OnClickShootingTarget(ImageLazyLoader target) {
            // BowButtonが選ばれていない状態、BowButtonクリックした演出途中の際はクリックできない場合早期リターン
            if(m_currentBowId <= -1 || m_isShooting)
                return;

            // Set before the request is sent, so clicks are blocked until ResetShooting clears it.
            m_isShooting = true;

            StartAnimeArrowSelectEnd();

            // Compares by reference against the loaders. Any target that is neither left nor
            // center is treated as right.
            if(m_shootingImages[(int)bowTarget.LEFT] == target) {
                m_currentTarget = (int)bowTarget.LEFT;
                PlayShooting((int)bowTarget.LEFT, m_currentBowId);
            } else if(m_shootingImages[(int)bowTarget.CENTER] == target) {
                m_currentTarget = (int)bowTarget.CENTER;
                PlayShooting((int)bowTarget.CENTER, m_currentBowId);
            } else {
                m_currentTarget = (int)bowTarget.RIGHT;
                PlayShooting((int)bowTarget.RIGHT, m_currentBowId);
            }
        }

        private void StartAnimeArrowSelectEnd()
        {
            for(var i = 0; i < m_shootingTargets.Length; i++) {
                m_shootingTargets[i]["arrow_select"].GotoAndPlay("end");
            }
        }

        /// <summary>
        /// 選んだターゲットと弓で射的をリクエストする。
        /// </summary>
        /// <param name="rareType">射的ターゲット番号</param>
        /// <param name="bowType">射的弓</param>
        private void PlayShooting(int rareType, int bowType)
        {
            // Header and top buttons stay disabled until OnResultPopupConfirm, so the screen can't
            // be left mid-shot.
            view.popupHeader.leftButton.interactable = false;
            view.popupHeader.rightButton.interactable = false;
            view.topButton.interactable = false;
            // サーバーのレスポンスの待つまでローディング状態
            Container.Get<ModalService>().OpenLoading();
            // Starts the chain Play, OnPlay, Get, OnGet, StartShootingBowAnime, target animation
            // end, OpenResultPopup.
            engine.rpc.Call(Event15073101.Play(rareType, bowType), OnPlay);
        }

        /// <summary>
        /// 射的結果を保持し、続けて最新の状態を取得する。
        /// </summary>
        /// <param name="result">サーバーからのレスポンス</param>
        private void OnPlay(JsonObject result)
        {
            var resultJson = (JsonDictionary)result;

            // エラー処理
            if(EventErrorChecker.CheckErrorIfOpenAlert(resultJson, OnErrorHandler)) {
                Container.Get<ModalService>().CloseLoading(false);
                return;
            }

            // Kept for StartShootingTargetAnime and OpenResultPopup, which run after the
            // animations.
            m_playResult = result;
            // Glass count from the play response; OnGet overwrites it with the value from the
            // following state fetch.
            m_shootingData.quantity = (int)result["quantity"];

            // 残り弓数、アイテムの所持数など
            engine.rpc.Call(Event15073101.Get(), OnGet);
        }

        /// <summary>
        /// 射的後の状態取得結果。item_listとガラス数を更新し、弓を放つアニメーションを開始する。
        /// </summary>
        /// <param name="result">サーバーからのレスポンス</param>
        private void OnGet(JsonObject result)
        {
            // Loading is closed before the error check, and the error branch closes it again.
            Container.Get<ModalService>().CloseLoading(false);

            var resultJson = (JsonDictionary)result;

            // エラー処理
            if(EventErrorChecker.CheckErrorIfOpenAlert(resultJson, OnErrorHandler)) {
                Container.Get<ModalService>().CloseLoading(false);
                return;
            }

            // 射的ターゲットの情報更新
            m_shootingData.itemList = result["item_list"];

            // The new item_list is stored above, but the images only reload in ResetShooting after
            // the popup; the glass counter updates at once.
            m_shootingData.quantity = (int)result["quantity"];
            view.glassQuantity.number = m_shootingData.quantity;

            // けしてください表示不可視へ
            view.selectTextImage.enabled = false;

            // 弓を放つアニメーション
            float pos_x = m_shootingImages[m_currentTarget].transform.position.x;

            // The target effect is placed at the clicked image's x: y 31 for the short bow,
            // otherwise x + 6 and y -30. Any bow id other than 0 takes the oowashi branch.
            if(m_currentBowId == 0) {
                // 短弓
                view.shootBowTarget.transform.position = new Vector3(pos_x, 31, 0);
                StartShootingBowAnime("shoot_effect_shortbow", "shoot_effect_shortbow_target");
            } else {
                // 大弓
                view.shootBowTarget.transform.position = new Vector3(pos_x + 6, -30, 0);
                StartShootingBowAnime("shoot_effect_oowashi", "shoot_effect_oowashi_target");
            }
        }

        /// <summary>
        /// Attaches new effect movies to both players for each shot. The base always gets blend
        /// mode 1, the target only for the oowashi effect. The target movie's end event starts the
        /// hit or miss animation.
        /// </summary>
        private void StartShootingBowAnime(string baseAnimName, string targetAnimName)
        {
            var animeBase = view.shootBowBase.AttachMovie(baseAnimName, null);
            var animeTarget = view.shootBowTarget.AttachMovie(targetAnimName, null);

            animeBase.blendMode = 1;

            if(targetAnimName == "shoot_effect_oowashi_target") {
                animeTarget.blendMode = 1;
            }

            animeBase.Play();
            animeTarget.Play();

            // The handler removes itself so it runs once for this shot.
            animeTarget.lwf.SetEventHandler("EventTargetAnimeEnd", (movie, button) => {
                animeTarget.ClearEventHandler("EventTargetAnimeEnd");
                StartShootingTargetAnime();
            });
        }

        private void StartShootingTargetAnime()
        {
            // Compares the string form with "True", while OpenResultPopup reads the same entry as
            // a bool.
            if((string)m_playResult["result"] == "True") {
                StartSuccessTargetAnime();
            } else {
                StartFailedTargetAnime();
            }
        }

        private void StartSuccessTargetAnime()
        {
            // The hit label depends on the bow: "hit_shortbow" for 0, "hit_oowashi" for 1.
            if(m_currentBowId == 0) {
                m_shootingTargets[m_currentTarget]["target_MC"].GotoAndPlay("hit_shortbow");
            }

            if(m_currentBowId == 1) {
                m_shootingTargets[m_currentTarget]["target_MC"].GotoAndPlay("hit_oowashi");
            }

            SetTargetAnimeEndEventHandler();
        }

        /// <summary>
        /// Shared by hit and miss. When target_MC signals its end, the handler removes itself,
        /// stops target_MC and opens the popup, using m_currentTarget as it is at that moment.
        /// </summary>
        private void SetTargetAnimeEndEventHandler() {
            m_shootingTargets[m_currentTarget].lwf.SetEventHandler("EventTargetAnimeEnd", (movie, button) => {
                m_shootingTargets[m_currentTarget].lwf.ClearEventHandler("EventTargetAnimeEnd");
                m_shootingTargets[m_currentTarget]["target_MC"].Stop();
                OpenResultPopup();
            });
        }

        /// <summary>
        /// Both bow ids play the "miss_shortbow" label.
        /// </summary>
        private void StartFailedTargetAnime() {
            if(m_currentBowId == 0) {
                m_shootingTargets[m_currentTarget]["target_MC"].GotoAndPlay("miss_shortbow");
            }

            if(m_currentBowId == 1) {
                m_shootingTargets[m_currentTarget]["target_MC"].GotoAndPlay("miss_shortbow");
            }

            SetTargetAnimeEndEventHandler();
        }

        /// <summary>
        /// Chooses the popup by the result bool. Both popups get the item dictionary and its
        /// quantity. ConfirmedEvent is subscribed in the callback, after the popup action exists,
        /// so GetAction can find it.
        /// </summary>
        private void OpenResultPopup() {
            var item = m_playResult["item"];

            if((bool)m_playResult["result"]) {
                dispatcher.AddPopupAction<ShootingSuccessAction>(
                    new ShootingSuccessAction.Args( (JsonDictionary)m_playResult["item"], (int)item["quantity"]),
                    _ => {
                        dispatcher.GetAction<ShootingSuccessAction>().ConfirmedEvent += OnResultPopupConfirm;
                    }
                );
            } else {
                dispatcher.AddPopupAction<ShootingFalseAction>(
                    new ShootingFalseAction.Args( (JsonDictionary)m_playResult["item"], (int)item["quantity"]),
                    _ => {
                        dispatcher.GetAction<ShootingFalseAction>().ConfirmedEvent += OnResultPopupConfirm;
                    }
                );
            }
        }

        /// <summary>
        /// The only path that re-enables the buttons disabled in PlayShooting and, through
        /// ResetShooting, clears m_isShooting.
        /// </summary>
        private void OnResultPopupConfirm() {
            view.popupHeader.leftButton.interactable = true;
            view.popupHeader.rightButton.interactable = true;
            view.topButton.interactable = true;
            ResetShooting();
        }

        /// <summary>
        /// Returns the screen to bow selection. It re-applies the button rule with the quantity
        /// from OnGet, restarts the target, plays the bow's "return", fades in and reloads the
        /// images from the new itemList, and clears the bow and shooting flags last so new clicks
        /// are accepted.
        /// </summary>
        private void ResetShooting() {
            iTween.ColorTo(view.blurBackground.gameObject, iTween.Hash("alpha",0,"time",0.3f));
            view.blurBackground.enabled = false;
            SetBowButtonDisableMode(m_shootingData.quantity);
            m_shootingTargets[m_currentTarget]["target_MC"].GotoAndPlay("restart_miss");
            m_currentBowMovie.GotoAndPlay("return");
            ResetFadeInItemImages();
            LoadShootingItemImages();
            view.shortBowButton.gameObject.SetActive(true);
            view.oowashiBowButton.gameObject.SetActive(true);
            view.selectTextImage.enabled = false;
            m_currentBowId = -1;
            m_isShooting = false;
        }

        /// <summary>
        /// Item i feeds image i, so itemList needs at least three entries.
        /// </summary>
        private void LoadShootingItemImages() {
            for (var i = 0; i < m_shootingImages.Length; i++) {
                m_shootingImages[i].Load(ImageHelper.GetItemIconPath((int)m_shootingData.itemList[i]["image_id"]));
            }
        }

        /// <summary>
        /// ColorFrom with time 0 makes each image transparent at once; ColorTo then fades it to
        /// opaque over 0.5 seconds.
        /// </summary>
        private void ResetFadeInItemImages() {
            for (var i = 0; i < m_shootingImages.Length; i++) {
                iTween.ColorFrom(m_shootingImages[i].gameObject, iTween.Hash("alpha",0,"time",0.0f));
                iTween.ColorTo(m_shootingImages[i].gameObject, iTween.Hash("alpha",1,"time",0.5f));
            }
        }

        #endregion

        /// <summary>
        /// Runs after the load succeeds. It sets up the targets and loads the first images from
        /// itemList entries 0, 1 and 2 for left, center and right.
        /// </summary>
        private void OnViewAdd()
		{
            if(m_isError)
                return;
            // 射的時にかかるやつ
            SetupTargetMc();
            view.leftImage.Load(ImageHelper.GetItemIconPath((int)m_shootingData.itemList[0]["image_id"]));
            view.centerImage.Load(ImageHelper.GetItemIconPath((int)m_shootingData.itemList[1]["image_id"]));
            view.rightImage.Load(ImageHelper.GetItemIconPath((int)m_shootingData.itemList[2]["image_id"]));
            ResetFadeInItemImages();
		}

        /// <summary>
        /// 射的対象のMCを設定し、登場アニメーションを再生する
        /// </summary>
        private void SetupTargetMc() {
            // monsterMC stops on frame 4 - i: left 4, center 3, right 2. tableMC stops on frame 2
            // for every target.
            for(var i = 0; i < m_shootingTargets.Length; i++) {
                SetupArrowSelect(i);
                m_shootingTargets[i]["target_MC"].SearchMovieInstance("monsterMC", true).GotoAndStop(4-i);
                m_shootingTargets[i]["target_MC"].SearchMovieInstance("tableMC", true).GotoAndStop(2);

                // ターゲット表示アニメ
                m_shootingTargets[i]["target_MC"].GotoAndPlay("start");
            }
        }

        /// <summary>
        /// 射的対象に選択矢印を設定する
        /// </summary>
        /// <param name="targetId">射的対象番号</param>
        private void SetupArrowSelect(int targetId) {
            // Attaches arrow_select, moves it by (40, -5) and holds it on frame 1 until
            // ShootingSelectArrowStartAnime plays "start".
            m_shootingTargets[targetId].AttachMovie("arrow_select", null);
            m_shootingTargets[targetId]["arrow_select"].Move(40, -5);
            m_shootingTargets[targetId]["arrow_select"].GotoAndStop(1);
        }
    }
}
