/*
 * Runs a seasonal tree event screen and its popups. Event2015XmasAction fetches the event state
 * over RPC into m_eventData, and SetEventData turns it into the tree movie, the level badge and
 * the button states. The purchase buttons read the same dictionary to build a confirmation popup.
 * After confirmation, EventGachaBuy calls the buy RPC, plays an effect movie with timed sound
 * effects, and chains result, level-up and refresh popups that end in LoadGet refetching and
 * redrawing. Event2015XmasAnimationAction sends a present for a card, loads its textures and
 * movie, and reveals text at set frames, while Event2015XmasBressAction shows a level-up popup
 * from the growth data it is handed.
 */
using DI = Or.DI;
namespace Brirezo.Views
{
    using Brirezo.Commands;
    using Brirezo.Components;
    using Brirezo.Components.UI;
    using Brirezo.Core;
    using Brirezo.Helpers;
    using Brirezo.Services;
    using LWF;
    using Or;
    using Or.Serialization;
    using Or.UI;
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using UniRx;
    using Unit = UniRx.Unit;
    using UnityEngine;
    using UnityEngine.UI;

    public class Event2015XmasAction : Brirezo.Core.Action<Event2015XmasView>
    {
        /// <summary>
        /// Parsed reply of the Get RPC. Every handler below reads it, and Get replaces it wholesale
        /// on each refresh.
        /// </summary>
        private JsonDictionary m_eventData;
        /// <summary>
        /// Prefix for tree movie linkages. The tree level minus one is appended, so level 3 selects
        /// "tree_lv2".
        /// </summary>
        private string m_treeBaseLinkageName = "tree_lv";
        /// <summary>
        /// Prefix for the purchase effect movie. EventGachaBuy appends "normal", "good" or
        /// "verygood".
        /// </summary>
        private string m_effectTypeLinkageName = "chrismas_present_";
        private string m_treeBasePath = "Lwfdatas/Event/15121101/sp_christmas_2015_top.lwfdata/sp_christmas_2015_top";
        private string m_effectTypePath = "Lwfdatas/Event/15121101/sp_christmas_2015_present_gacha.lwfdata/sp_christmas_2015_present_gacha";

        /// <summary>
        /// The steps run in order. Both LWF files are loaded and the effect player is hidden until
        /// a purchase. Event data is then fetched and applied, and the four sound effects used by
        /// GachaEffectTypeAnimation are preloaded. Only after that is the tree played and the
        /// buttons wired, so no button handler can run before the first fetch has finished.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            view.treeBasePlayer.Load(this.m_treeBasePath);
            view.effectTreePlayer.Load(this.m_effectTypePath);
            view.effectTreePlayer.gameObject.SetActive(false);
            yield return base.StartCoroutine(this.Get());
            yield return base.StartCoroutine(this.SetEventData());
            yield return DI.Container.Get<SoundService>(null).Se.LoadWait(new string[] { "_20060603", "_20031102", "_20060503", "_20081802" });
            view.treeBasePlayer.currentMovie.GotoAndPlay(1);
            view.territoryButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                this.OnClickTerritoryButton();
            });
            view.questButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                this.OnClickQuestButton();
            });
            view.treePresents.present.GetComponent<UnityEngine.UI.Button>().OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                this.OnClickTreePresentButton();
            });
            view.howToButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                base.dispatcher.AddPopupAction<Event2015XmasHowToAction>(null, null, null, true, null);
            });
            // Back, close and home all leave the event for Mypage.
            view.header.backButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                base.dispatcher.MoveAction<MypageAction>(null);
            });
            view.header.closeButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                base.dispatcher.MoveAction<MypageAction>(null);
            });
            view.header.homeButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                base.dispatcher.MoveAction<MypageAction>(null);
            });

            // Index 0 and 1 select entries of growth_type, which both the cost calculation and the
            // buy RPC use.
            view.erudoraido.fiveButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                this.OnClickErudoraidoButton(0);
            });
            view.erudoraido.fiftyButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                this.OnClickErudoraidoButton(1);
            });
            view.girlPresentButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                this.OnClickGirlPresentButton();
            });
            DI.Container.Get<SoundService>(null).Bgm.PlayMypageBGM();
            yield break;
        }

        /// <summary>
        /// Borrows a response object from the RPC service, waits for the call, and casts its result
        /// without checks. A null result becomes a null m_eventData, which SetEventData reports.
        /// </summary>
        private IEnumerator Get()
        {
            RpcService.Response response = base.engine.rpc.ObtainResponse();
            yield return base.engine.rpc.CallWait(Event15121101.Get(), response);
            this.m_eventData = (JsonDictionary) response.result;
            yield break;
        }

        /// <summary>
        /// Validates before drawing. A null reply, or a missing tree_status or tree_status.level,
        /// opens the error alert and stops without touching the view.
        /// </summary>
        private IEnumerator SetEventData()
        {
            if (this.m_eventData == null)
            {
                this.OnErrorAlertPopup();
                yield break;
            }
            if (!this.m_eventData.ContainsKey("tree_status"))
            {
                this.OnErrorAlertPopup();
                yield break;
            }
            JsonDictionary treeStatus = (JsonDictionary) this.m_eventData["tree_status"];
            if (!treeStatus.ContainsKey("level"))
            {
                this.OnErrorAlertPopup();
                yield break;
            }
            // On first access the how-to popup opens and the tree starts at linkage "tree_lv0"
            // whatever level says, with the badge hidden.
            if (this.m_eventData.ContainsKey("first_access") && ((bool) this.m_eventData["first_access"]))
            {
                base.dispatcher.AddPopupAction<Event2015XmasHowToAction>(null, null, null, true, null);
                this.view.treeBasePlayer.AttachMovie(this.m_treeBaseLinkageName + "0", null);
                this.view.bress.gameObject.SetActive(false);
            }
            else
            {
                // Level is one-based while linkages are zero-based. Level 1 shows "tree_lv0" and
                // no badge, and level 4 shows "tree_lv3" and a badge with key "3".
                this.view.treeBasePlayer.AttachMovie(this.m_treeBaseLinkageName + (((int) treeStatus["level"]) - 1), null);
                if (((int) treeStatus["level"]) <= 1)
                {
                    this.view.bress.gameObject.SetActive(false);
                }
                else
                {
                    this.view.bress.gameObject.SetActive(true);
                    this.view.bress.selectedKey = (((int) treeStatus["level"]) - 1).ToString();
                    this.view.bress.GetComponent<Brirezo.Components.UI.Image>().SetNativeSize();
                }
            }
            if (!this.m_eventData.ContainsKey("tree_present"))
            {
                this.view.treePresents.gameObject.SetActive(false);
            }
            // growth_type lists the purchase sizes. With no entries both buttons are disabled,
            // with one entry only the five button (index 0) is disabled and the fifty button stays
            // usable, and with two or more both stay enabled.
            if (!this.m_eventData.ContainsKey("growth_type"))
            {
                this.view.erudoraido.fiftyButton.interactable = false;
                this.view.erudoraido.fiveButton.interactable = false;
            }
            else
            {
                this.view.erudoraido.fiveButton.interactable = true;
                this.view.erudoraido.fiftyButton.interactable = true;
                if (((JsonCollection) this.m_eventData["growth_type"]).Count == 0)
                {
                    this.view.erudoraido.fiftyButton.interactable = false;
                    this.view.erudoraido.fiveButton.interactable = false;
                }
                else if (((JsonCollection) this.m_eventData["growth_type"]).Count == 1)
                {
                    this.view.erudoraido.fiveButton.interactable = false;
                }
            }
            this.view.treePresents.SetTreePresent((JsonDictionary) this.m_eventData["tree_present"]);
            // The reply's quantity goes to the purchase button group; EventGachaBuy passes the
            // updated quantity the same way after a purchase.
            this.view.erudoraido.SetErudoraidoButton((int) this.m_eventData["quantity"]);
            yield break;
        }

        /// <summary>
        /// Shows a generic alert with no caption or message; closing it leaves the event for
        /// Mypage.
        /// </summary>
        private void OnErrorAlertPopup()
        {
            DI.Container.Get<ModalService>(null).OpenAlert(null, null, new System.Action(this.MoveMypage), true, 0.8f);
        }

        private void MoveMypage()
        {
            base.dispatcher.MoveAction<MypageAction>(null);
        }

        /// <summary>
        /// While territory is not opened, shows a fixed alert and stays on this screen; otherwise
        /// moves to TerritoryAction.
        /// </summary>
        private void OnClickTerritoryButton()
        {
            if (!base.engine.user.status.isTerritoryOpened)
            {
                DI.Container.Get<ModalService>(null).OpenAlert("施設が開放されていません", "施設は第一部一章をクリアすると開放されるよ！", null, true, 0.8f);
            }
            else
            {
                base.dispatcher.MoveAction<TerritoryAction>(null);
            }
        }

        /// <summary>
        /// Both settings are written before MoveAction, so they are already stored when the move
        /// begins.
        /// </summary>
        private void OnClickQuestButton()
        {
            base.engine.userSettings.lastQuestMode = "quest";
            base.engine.userSettings.currentQuestTab = "special";
            base.dispatcher.MoveAction<QuestAction>(null);
        }

        /// <summary>
        /// The callback handed to the present popup restarts LoadGet, refetching event data and
        /// redrawing the tree and buttons.
        /// </summary>
        private void OnClickTreePresentButton()
        {
            base.dispatcher.AddPopupAction<Event2015XmasPresentAction>(null, delegate (Brirezo.Core.Action a) {
                base.StartCoroutine(this.LoadGet());
            }, null, true, null);
        }

        /// <summary>
        /// Cost is tree_status.price_item_quantity times growth_type[growthType]; for example, a
        /// price_item_quantity of 2 and a growth_type entry of 5 give 10. The buy RPC runs only
        /// when the confirm popup returns an Event2015XmasErudoraidoUseAction.Result. Any other
        /// result, including null, does nothing.
        /// </summary>
        private void OnClickErudoraidoButton(int growthType)
        {
            Event2015XmasErudoraidoUseAction.Args args = new Event2015XmasErudoraidoUseAction.Args((int) this.m_eventData["tree_status"]["price_item_image_id"], ((int) this.m_eventData["tree_status"]["price_item_quantity"]) * ((int) this.m_eventData["growth_type"][growthType]), growthType);
            base.dispatcher.AddPopupAction<Event2015XmasErudoraidoUseAction>(args, null, delegate (ActionResult r) {
                Event2015XmasErudoraidoUseAction.Result result1 = r as Event2015XmasErudoraidoUseAction.Result;
                if (result1 != null)
                {
                    base.StartCoroutine(this.EventGachaBuy(growthType));
                }
            }, true, null);
        }

        private void OnClickGirlPresentButton()
        {
            base.dispatcher.MoveAction<Event2015XmasGirlPresentAction>(null);
        }

        /// <summary>
        /// Keeps the loading modal up from the RPC until the effect animation has finished and the
        /// result popup is queued.
        /// </summary>
        private IEnumerator EventGachaBuy(int growthType)
        {
            DI.Container.Get<ModalService>(null).OpenLoading(null);
            RpcService.Response response = base.engine.rpc.ObtainResponse();
            yield return base.engine.rpc.CallWait(Event15121101.Buy(growthType), response);
            JsonDictionary gachaData = (JsonDictionary) response.result;
            // The error_code arrives as a string and is parsed. Codes 1 to 5 map to fixed messages
            // and anything else to a generic one. Closing that alert goes to the title screen
            // rather than Mypage.
            if (gachaData.ContainsKey("error_code"))
            {
                string caption = "エラーが発生しました";
                string message = null;
                switch (int.Parse((string) gachaData["error_code"]))
                {
                    case 1:
                        message = "エルドライトではないアイテムを使用しています";
                        break;

                    case 2:
                        message = "付与するアイテム・装備が設定されていません。\n運営にご連絡ください。";
                        break;

                    case 3:
                        message = "イベント期間が切れています";
                        break;

                    case 4:
                        message = "購入数の上限を超えて購入しようとしております";
                        break;

                    case 5:
                        message = "お金・魔法石のどちらかが足りません";
                        break;

                    default:
                        message = "エラーが発生しました";
                        break;
                }
                DI.Container.Get<ModalService>(null).OpenAlert(caption, message, new System.Action(this.MoveTitle), true, 0.8f);
            }
            else if (gachaData.ContainsKey("result") && ((bool) gachaData["result"]))
            {
                if (!gachaData.ContainsKey("quantity"))
                {
                    this.OnErrorAlertPopup();
                }
                else
                {
                    // The new quantity is applied before the animation, so the buttons show the
                    // post-purchase count during the effect.
                    this.view.erudoraido.SetErudoraidoButton((int) gachaData["quantity"]);
                    string key = null;
                    // effect_type is a string that picks the linkage suffix. "0" gives
                    // "chrismas_present_normal", "1" good and "2" verygood, and any other number
                    // falls back to normal.
                    switch (int.Parse((string) gachaData["effect_type"]))
                    {
                        case 0:
                            key = "normal";
                            break;

                        case 1:
                            key = "good";
                            break;

                        case 2:
                            key = "verygood";
                            break;

                        default:
                            key = "normal";
                            break;
                    }
                    // The animation is awaited, so the result popup only appears after the effect
                    // ends.
                    yield return base.StartCoroutine(this.GachaEffectTypeAnimation(this.m_effectTypeLinkageName + key));
                    this.GachaResultPopup(growthType, gachaData);
                    DI.Container.Get<ModalService>(null).CloseLoading(false);
                }
            }
            else
            {
                this.OnErrorAlertPopup();
            }
        }

        /// <summary>
        /// Shows the effect player and attaches and plays the chosen movie. It then polls the
        /// current frame once per Unity frame to fire sound effects at fixed frames, and stops and
        /// hides the player on the last frame.
        /// </summary>
        private IEnumerator GachaEffectTypeAnimation(string linkageName)
        {
            view.effectTreePlayer.gameObject.SetActive(true);
            Movie target = view.effectTreePlayer.AttachMovie(linkageName, null);
            target.Play();
            SoundService soundService = DI.Container.Get<SoundService>(null);
            bool isEnd = false;
            while (!isEnd)
            {
                // Frame 10 plays the first sound for every effect type.
                if (view.effectTreePlayer.currentMovie.currentFrame == 10)
                {
                    soundService.Se.Play("_20060603", true);
                }
                // "very" occurs only in "chrismas_present_verygood", at index 17, so the checks at
                // frames 25 and 29 fire only for that linkage. The negated checks at frames 30 and
                // 31 fire for normal and good.
                if ((view.effectTreePlayer.currentMovie.currentFrame == 0x19) && (linkageName.IndexOf("very") >= 1))
                {
                    soundService.Se.Play("_20031102", true);
                }
                if ((view.effectTreePlayer.currentMovie.currentFrame == 30) && !(linkageName.IndexOf("very") >= 0))
                {
                    soundService.Se.Play("_20081802", true);
                }
                if ((view.effectTreePlayer.currentMovie.currentFrame == 0x1d) && (linkageName.IndexOf("very") >= 1))
                {
                    soundService.Se.Play("_20060503", true);
                }
                if ((view.effectTreePlayer.currentMovie.currentFrame == 0x1f) && !(linkageName.IndexOf("very") >= 0))
                {
                    soundService.Se.Play("_20060503", true);
                }
                // Completion is detected by the frame equalling totalFrames exactly.
                if (view.effectTreePlayer.currentMovie.currentFrame == view.effectTreePlayer.currentMovie.totalFrames)
                {
                    view.effectTreePlayer.currentMovie.Stop();
                    view.effectTreePlayer.gameObject.SetActive(false);
                    isEnd = true;
                }
                yield return null;
            }
        }

        /// <summary>
        /// growthType 1 (fifty) opens the ten-gift popup and any other value opens the single-gift
        /// popup, both built from items and equipments. In its result callback, growth.is_levelup
        /// decides whether a level-up popup follows. Only that path reaches LoadGet, so without a
        /// level up the screen keeps its pre-purchase state apart from the quantity already
        /// updated.
        /// </summary>
        private void GachaResultPopup(int growthType, JsonDictionary gachaData)
        {
            if (growthType == 1)
            {
                Event2015XmasGiftTenAction.Args args = new Event2015XmasGiftTenAction.Args((JsonCollection) gachaData["items"], (JsonCollection) gachaData["equipments"]);
                base.dispatcher.AddPopupAction<Event2015XmasGiftTenAction>(args, null, delegate (ActionResult r) {
                    if ((bool) gachaData["growth"]["is_levelup"])
                    {
                        Event2015XmasBressAction.Args args2 = new Event2015XmasBressAction.Args((JsonDictionary) gachaData["growth"]);
                        base.dispatcher.AddPopupAction<Event2015XmasBressAction>(args2, null, delegate (ActionResult fr) {
                            base.StartCoroutine(this.LoadGet());
                        }, true, null);
                    }
                }, true, null);
            }
            else
            {
                Event2015XmasGiftOneAction.Args args3 = new Event2015XmasGiftOneAction.Args((JsonCollection) gachaData["items"], (JsonCollection) gachaData["equipments"]);
                base.dispatcher.AddPopupAction<Event2015XmasGiftOneAction>(args3, null, delegate (ActionResult r) {
                    if ((bool) gachaData["growth"]["is_levelup"])
                    {
                        Event2015XmasBressAction.Args args2 = new Event2015XmasBressAction.Args((JsonDictionary) gachaData["growth"]);
                        base.dispatcher.AddPopupAction<Event2015XmasBressAction>(args2, null, delegate (ActionResult fr) {
                            base.StartCoroutine(this.LoadGet());
                        }, true, null);
                    }
                }, true, null);
            }
        }

        /// <summary>
        /// Refetches behind a loading modal. Get overwrites m_eventData, and a reply without
        /// tree_status closes the modal and shows the error alert. Otherwise the current tree movie
        /// is stopped, and the linkage for the new level minus one is attached and played from
        /// frame 0 before SetEventData reapplies everything.
        /// </summary>
        private IEnumerator LoadGet()
        {
            DI.Container.Get<ModalService>(null).OpenLoading(null);
            yield return base.StartCoroutine(this.Get());
            if (!this.m_eventData.ContainsKey("tree_status"))
            {
                DI.Container.Get<ModalService>(null).CloseLoading(false);
                this.OnErrorAlertPopup();
            }
            else
            {
                this.view.treeBasePlayer.currentMovie.Stop();
                this.view.treeBasePlayer.AttachMovie(this.m_treeBaseLinkageName + (((int) this.m_eventData["tree_status"]["level"]) - 1), null).GotoAndPlay(0);
                yield return base.StartCoroutine(this.SetEventData());
                DI.Container.Get<ModalService>(null).CloseLoading(false);
            }
        }

        /// <summary>
        /// Used only by the purchase error alert.
        /// </summary>
        private void MoveTitle()
        {
            base.dispatcher.MoveAction<TitleAction>(null);
        }
    }

    public class Event2015XmasAnimationAction : Brirezo.Core.Action<Event2015XmasAnimationView>
    {
        /// <summary>
        /// Set from the view-load args; its card holds the card_id used for the RPC and for both
        /// texture paths.
        /// </summary>
        private Args m_args;
        /// <summary>
        /// Filled by the parallel loader callbacks before the movie textures are swapped.
        /// </summary>
        private Texture2D _sign;
        private Texture2D _chara;

        public Event2015XmasAnimationAction()
        {
        }

        /// <summary>
        /// Sends the present RPC for the card and writes the reply's string form into the text
        /// label. It waits for both textures and the movie, then stops the movie, swaps in the sign
        /// and character textures, and hides the message and text for AnimationPlay to reveal.
        /// Close and back both return to the girl present screen.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            this.m_args = eventData.args as Args;
            RpcService.Response response = base.engine.rpc.ObtainResponse();
            yield return base.engine.rpc.CallWait(Event15121101.SendPresent((int) this.m_args.card["card_id"]), response);
            this.view.text.text = response.result.ToString();
            yield return this.LoadResources();
            yield return this.LoadLWFWait();
            this.view.player["MC_choco_get"].Stop();
            this.view.player.ChangeTexture(this._sign, "sp_christmas_2015_present_characterCard/Lwfdatas/Event/15121101/sp_christmas_2015_present_characterCard.lwfdata/sign");
            this.view.player.ChangeTexture(this._chara, "sp_christmas_2015_present_characterCard/Lwfdatas/Event/15121101/sp_christmas_2015_present_characterCard.lwfdata/chara");
            this.view.message.SetActive(false);
            this.view.text.gameObject.SetActive(false);
            this.view.header.closeButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                base.dispatcher.MoveAction<Event2015XmasGirlPresentAction>(null);
            });
            this.view.header.backButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                base.dispatcher.MoveAction<Event2015XmasGirlPresentAction>(null);
            });
            yield break;
        }

        /// <summary>
        /// Queues both texture loads on one ParallelRequest and returns the coroutine from
        /// RequestWait for the caller to yield on.
        /// </summary>
        private Coroutine LoadResources()
        {
            ParallelRequest request = new ParallelRequest();
            this.PushLoadSign(request);
            this.PushLoadFull(request);
            return request.RequestWait(null);
        }

        private void PushLoadSign(ParallelRequest request)
        {
            string charaSignPath = ImageHelper.GetCharaSignPath((int) this.m_args.card["card_id"]);
            request.LoadBundleAssetAsync<Texture2D>(charaSignPath, delegate (string path, Texture2D texture) {
                this._sign = texture;
            }, false);
        }

        private void PushLoadFull(ParallelRequest request)
        {
            string charaFullPath = ImageHelper.GetCharaFullPath((int) this.m_args.card["card_id"]);
            request.LoadBundleAssetAsync<Texture2D>(charaFullPath, delegate (string path, Texture2D texture) {
                this._chara = texture;
            }, false);
        }

        private Coroutine LoadLWFWait()
        {
            return base.StartCoroutine(this.LoadLWFWaitCoroutine());
        }

        /// <summary>
        /// isDone is captured by the AttachMovie callback, and the loop yields one frame at a time
        /// until that callback runs.
        /// </summary>
        private IEnumerator LoadLWFWaitCoroutine()
        {
            bool isDone = false;
            this.view.player.AttachMovie("MC_choco_get", delegate (Movie movie) {
                isDone = true;
            });
            while (!isDone)
            {
                yield return null;
            }
        }

        private void OnViewAdd()
        {
            base.StartCoroutine(this.AnimationPlay());
        }

        /// <summary>
        /// Plays the movie and polls each frame. Within frames 55 to 57 the message appears and
        /// within 61 to 63 the text appears. Within 84 to 86 the movie stops and the loop ends.
        /// </summary>
        private IEnumerator AnimationPlay()
        {
            this.view.player.currentMovie.Play();
            bool isEnd = false;
            while (!isEnd)
            {
                if ((this.view.player.currentMovie.currentFrame >= 0x37) && (this.view.player.currentMovie.currentFrame <= 0x39))
                {
                    this.view.message.SetActive(true);
                }
                if ((this.view.player.currentMovie.currentFrame >= 0x3d) && (this.view.player.currentMovie.currentFrame <= 0x3f))
                {
                    this.view.text.gameObject.SetActive(true);
                }
                if ((this.view.player.currentMovie.currentFrame >= 0x54) && (this.view.player.currentMovie.currentFrame <= 0x56))
                {
                    isEnd = true;
                    this.view.player.currentMovie.Stop();
                }
                yield return null;
            }
        }

        public class Args : ActionArgs
        {
            public readonly JsonDictionary card;

            public Args(JsonDictionary card)
            {
                this.card = card;
            }
        }
    }

    public class Event2015XmasAnimationView : View
    {
        public PopupHeader header;
        public GameObject message;
        public LWFPlayer player;
        public Text text;
    }

    public class Event2015XmasBressAction : Brirezo.Core.Action<Event2015XmasBressView>
    {
        private Event2015XmasBressAction.Args m_args;

        /// <summary>
        /// All three buttons close the popup. When growth has no is_levelup key, an empty alert
        /// opens and closes this popup when dismissed. Otherwise the effect image key is
        /// growth.level as a string, sized with SetNativeSize, and the message comes from
        /// levelup_message.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            this.m_args = eventData.args as Event2015XmasBressAction.Args;
            this.view.button.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                this.RemoveSelf(null);
            });
            this.view.header.backButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                this.RemoveSelf(null);
            });
            this.view.header.closeButton.OnClickAsObservable().Subscribe<Unit>(delegate (Unit _) {
                this.RemoveSelf(null);
            });
            if (!this.m_args.growth.ContainsKey("is_levelup"))
            {
                DI.Container.Get<ModalService>(null).OpenAlert(null, null, new System.Action(this.RemoveSelf), true, 0.8f);
            }
            else
            {
                this.view.effect.selectedKey = this.m_args.growth["level"].ToString();
                this.view.effect.GetComponent<Brirezo.Components.UI.Image>().SetNativeSize();
                this.view.message.text = (string) this.m_args.growth["levelup_message"];
            }
            yield break;
        }

        public class Args : ActionArgs
        {
            public readonly JsonDictionary growth;

            public Args(JsonDictionary growth)
            {
                this.growth = growth;
            }
        }
    }

    public class Event2015XmasBressView : View
    {
        public PopupHeader header;
        public Text message;
        public ImageSelector effect;
        public UnityEngine.UI.Button button;
    }
}
