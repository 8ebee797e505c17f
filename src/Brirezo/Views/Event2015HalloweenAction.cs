/*
 * Drives the Halloween event screen. On load it fetches the event state by RPC, preloads a
 * character voice and the pumpkin animation, fills three quantity editors from the returned item
 * list and wires up the buttons. The make button sends the chosen quantities to the server. The
 * response then runs through a fixed chain: the crafting animation popup, the result popup, a
 * refresh of quantities, recommendations and the pumpkin, and possibly reward popups.
 * m_recommendList is shared by loading, the set button and Validate, which decides whether both
 * action buttons are enabled.
 */
using Brirezo.Core;
using System.Collections;
using Brirezo.Types;
using Or;
using Or.Serialization;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Battle.Extensions;
using Brirezo.Commands;
using Brirezo.Components.UI;
using Brirezo.Net;
using Brirezo.Services;
using LWF;
using UniRx;
using DI = Or.DI;

namespace Brirezo.Views
{
    public class Event2015HalloweenAction : Action<Event2015HalloweenView>
    {
        /// <summary>
        /// The three item IDs are the keys for the item_list lookups, for each recommendation entry
        /// and for the Make request body.
        /// </summary>
        private const string ITEM_ID_1 = "40092001";
        private const string ITEM_ID_2 = "40092002";
        private const string ITEM_ID_3 = "40092003";
        /// <summary>
        /// The card ID and voice ID are loaded together during view load and played when the
        /// clickable area is tapped.
        /// </summary>
        private const int CARD_ID = 10630002;
        private const string VOICE_ID = "v004";

        /// <summary>
        /// Replaced from the load response and from every Make response; Validate enables the set
        /// button only while it has entries.
        /// </summary>
        private JsonCollection m_recommendList;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            engine.sound.Bgm.Play("maintheme");

            var serviceType = DI.Container.Get<Engine>().config.general.SERVICE_PLATFORM;
            var rightPanelBackgroundImage = view.rightPanelBackgroundImage.GetComponent<ImageSelector>();

            // The App Store platform selects the "everyone" panel image, and every other platform
            // selects "default".
            rightPanelBackgroundImage.selectedKey = serviceType == ServicePlatform.APPSTORE ? "everyone" : "default";

            var response = engine.rpc.ObtainResponse();

            // Loading waits here until the Get call fills response.result.
            yield return engine.rpc.CallWait(Event15102301.Get(), response);

            var raw = (JsonDictionary)response.result;

            // The voice and the pumpkin finish loading before the buttons are wired, so the voice
            // is already loaded when the clickable area is first tapped.
            yield return engine.sound.Voice.LoadVoiceWait(new int[] { CARD_ID }, new string[] { VOICE_ID }, null);

            yield return view.pumpkinAnimator.LoadWait();

            // The guide popup opens on first access, but this coroutine does not wait for it and
            // keeps loading.
            if ((bool)raw["first_access"])
            {
                ShowGuideView();
            }

            SetRecommendList(raw);

            var itemList = (JsonCollection)raw["item_list"];

            // With no item_list in the response, the editors are not initialised here, yet they
            // still get ChangeEvent handlers below.
            if (itemList != null)
            {
                // Each editor gets the item_list entry whose item_id matches its constant.
                view.numberEditor1.Initialize((JsonDictionary)itemList.Find(i => (string)i["item_id"] == ITEM_ID_1));
                view.numberEditor2.Initialize((JsonDictionary)itemList.Find(i => (string)i["item_id"] == ITEM_ID_2));
                view.numberEditor3.Initialize((JsonDictionary)itemList.Find(i => (string)i["item_id"] == ITEM_ID_3));
            }

            InitializePumpkin(raw);

            view.header.leftButton.OnClickAsObservable().Subscribe(_ => OnClickHomeButton());
            view.guideButton.OnClickAsObservable().Subscribe(_ => OnClickGuideButton());
            view.territoryButton.OnClickAsObservable().Subscribe(_ => OnClickTerritoryButton());
            view.questButton.OnClickAsObservable().Subscribe(_ => OnClickQuestButton());
            view.setButton.OnClickAsObservable().Subscribe(_ => OnClickSetButton());
            view.makeButton.OnClickAsObservable().Subscribe(_ => OnClickMakeButton());
            view.clickableArea.OnClickAsObservable().Subscribe(_ => OnClickClickableArea());
            // Any change of quantity re-runs Validate, so the make button follows the total.
            view.numberEditor1.ChangeEvent += Validate;
            view.numberEditor2.ChangeEvent += Validate;
            view.numberEditor3.ChangeEvent += Validate;

            // Sets the first button states once the recommend list and the quantities are in
            // place.
            Validate();
        }

        private void OnClickHomeButton()
        {
            dispatcher.MoveAction<MypageAction>();
        }

        private void OnClickGuideButton()
        {
            ShowGuideView();
        }

        private void OnClickTerritoryButton()
        {
            if (!engine.user.status.isTerritoryOpened)
            {
                DI.Container.Get<ModalService>().OpenAlert("施設が開放されていません", "施設は第一部一章をクリアすると開放されるよ！");
                return;
            }

            dispatcher.MoveAction<TerritoryAction>();
        }

        private void OnClickQuestButton()
        {
            // Both settings are written before MoveAction, so they are in place when the quest
            // screen loads.
            engine.userSettings.lastQuestMode = "quest";
            engine.userSettings.currentQuestTab = "special";

            dispatcher.MoveAction<QuestAction>();
        }

        private void OnClickSetButton()
        {
            // Random.Range with ints leaves out the upper bound, so 3 recommendations give index
            // 0, 1 or 2; Validate enables this button only when the list has entries.
            var recommend = (JsonDictionary)m_recommendList[Random.Range(0, m_recommendList.Count)];

            // Each recommendation maps the item ID strings to quantities, and Validate then
            // refreshes the make button.
            view.numberEditor1.quantity = (int)recommend[ITEM_ID_1];
            view.numberEditor2.quantity = (int)recommend[ITEM_ID_2];
            view.numberEditor3.quantity = (int)recommend[ITEM_ID_3];

            Validate();
        }

        private void OnClickMakeButton()
        {
            // Quantities are keyed by the item ID strings, so choosing 2, 0 and 1 gives a body
            // that maps the three IDs to 2, 0 and 1.
            var data = new Hashtable();

            data.Add(ITEM_ID_1, view.numberEditor1.quantity);
            data.Add(ITEM_ID_2, view.numberEditor2.quantity);
            data.Add(ITEM_ID_3, view.numberEditor3.quantity);

            var json = data.ToJson();
            // Each step runs in the callback of the one before: animation, then result, then the
            // local refresh and the pumpkin animation; the same response feeds every step.
            engine.rpc.Call(Event15102301.Make(json), result =>
            {
                ShowAnimationPopup((JsonDictionary)result, () =>
                {
                    ShowResultPopup((JsonDictionary)result, () =>
                    {
                        SetItemQuantites((JsonDictionary)result);
                        SetRecommendList((JsonDictionary)result);
                        Validate();
                        AnimatePumpkin((JsonDictionary)result);
                    });
                });
            });
        }

        /// <summary>
        /// Shows reward popups one at a time. Each call takes an entry from "items" with Shift and
        /// calls itself again when that popup closes. After items is empty it does the same with
        /// "equipments". The recursion stops only when both collections report Count 0.
        /// </summary>
        private void OpenRewardPopup(JsonDictionary item)
        
        {
            var items = (JsonCollection)item["items"];

            if (items.Count > 0)
            {
                ShowRewardPopup((JsonDictionary)items.Shift(), () => OpenRewardPopup(item));
                return;
            }

            var equipments = (JsonCollection)item["equipments"];

            if (equipments.Count > 0)
            {
                ShowRewardPopup((JsonDictionary)equipments.Shift(), () => OpenRewardPopup(item));
                return;
            }
        }

        private void OnClickClickableArea()
        {
            engine.sound.Voice.Play(CARD_ID, VOICE_ID);
        }

        private void InitializePumpkin(JsonDictionary raw)
        {
            view.pumpkinAnimator.Initialize(raw);
        }

        private void AnimatePumpkin(JsonDictionary raw)
        {
            // The reward sits at point_data.add_data.item and may be missing; in that case the
            // pumpkin animates without any reward popups.
            var pointData = (JsonDictionary)raw["point_data"];
            var additionalData = (JsonDictionary)pointData["add_data"];
            var item = (JsonDictionary)(additionalData.ContainsKey("item") ? additionalData["item"] : null);

            view.pumpkinAnimator.Animate(raw, () =>
            {
                if (item != null)
                {
                    OpenRewardPopup(item);
                }
            });
        }

        private void ShowGuideView()
        {
            // The guide popup is removed through the dispatcher when its close event fires.
            dispatcher.AddPopupAction<Event2015HalloweenGuideAction>(null, action =>
            {
                var popup = (Event2015HalloweenGuideAction)action;

                popup.ClickCloseButtonEvent += () => dispatcher.RemoveAction(popup);
            });
        }

        private void ShowAnimationPopup(JsonDictionary raw, System.Action callback)
        {
            // effect_type decides which of the three effects the animation popup plays.
            var args = new Event2015HalloweenAnimationAction.Args((int)raw["effect_type"]);
            dispatcher.AddPopupAction<Event2015HalloweenAnimationAction>(args, action =>
            {
                var popup = (Event2015HalloweenAnimationAction)action;

                // RemoveAction is called before the callback starts the next step of the chain.
                popup.CompleteEvent += () =>
                {
                    dispatcher.RemoveAction(popup);
                    callback();
                };

            });
        }

        private void ShowResultPopup(JsonDictionary raw, System.Action callback)
        {
            var args = new Event2015HalloweenResultAction.Args(raw);
            dispatcher.AddPopupAction<Event2015HalloweenResultAction>(args, action =>
            {
                var popup = (Event2015HalloweenResultAction)action;

                popup.ClickCloseButtonEvent += () =>
                {
                    dispatcher.RemoveAction(popup);
                    callback();
                };
            }, null, true);
        }

        private void ShowRewardPopup(JsonDictionary raw, System.Action callback)
        {
            var args = new Event2015HalloweenRewardAction.Args(raw);
            dispatcher.AddPopupAction<Event2015HalloweenRewardAction>(args, action =>
            {
                var popup = (Event2015HalloweenRewardAction)action;

                popup.ClickCloseButtonEvent += () =>
                {
                    dispatcher.RemoveAction(popup);
                    callback();
                };
            }, null, true);
        }

        private void SetRecommendList(JsonDictionary raw)
        {
            m_recommendList = (JsonCollection)raw["recommend_list"];
        }

        private void Validate()
        {
            // Set is enabled only when there is at least one recommendation, and make only when
            // the total quantity is positive: 0, 2 and 0 enables it, while 0, 0 and 0 does not.
            view.setButton.interactable = m_recommendList != null && m_recommendList.Count > 0;
            view.makeButton.interactable = view.numberEditor1.quantity + view.numberEditor2.quantity + view.numberEditor3.quantity > 0;
        }

        private void SetItemQuantites(JsonDictionary raw)
        {
            var itemList = (JsonCollection)raw["item_list"];
            // The editors are refreshed from the Make response's item_list with SetQuantity, not
            // Initialize.
            view.numberEditor1.SetQuantity((JsonDictionary)itemList.Find(i => (string)i["item_id"] == ITEM_ID_1));
            view.numberEditor2.SetQuantity((JsonDictionary)itemList.Find(i => (string)i["item_id"] == ITEM_ID_2));
            view.numberEditor3.SetQuantity((JsonDictionary)itemList.Find(i => (string)i["item_id"] == ITEM_ID_3));
        }
    }
}
