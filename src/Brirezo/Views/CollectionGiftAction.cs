/*
 * Lists a card's gift animations as buttons, one per situation id found in the card's "situations"
 * array. OnViewLoad first preloads three LWF event bundles one after another, then sets each
 * button's visibility and click handler. Most buttons open a gift popup action with
 * CollectionGiftActionArgs wrapping the same card. One button instead fetches a talk scenario over
 * RPC and opens TalkAction, passing callbacks that hide and restore every view found before the
 * talk popup is added. SetArrow detaches the scroll arrows when fewer than three ids from its own
 * list are present.
 */
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using LWF;
using Or.DI;
using Or.UI;
using System.Collections;
using System.Linq;
using UnityEngine;
using JsonArray = Or.Serialization.JsonCollection;
using JsonObject = Or.Serialization.JsonObject;

namespace Brirezo.Views
{
    /// <summary>
    /// Carries the card record into each gift popup; the popups read its "card_id" entry.
    /// </summary>
    public class CollectionGiftActionArgs : ActionArgs
    {
        public JsonObject card;

        public CollectionGiftActionArgs(JsonObject card)
        {
            this.card = card;
        }

    }

    public class CollectionGiftView : Brirezo.Core.View
    {
        public UnityEngine.UI.Button closeButton;
        public UnityEngine.UI.Button honmeiButton;
        public UnityEngine.UI.Button giriButton;
        public UnityEngine.UI.Button xmasPresentButton;
        public UnityEngine.UI.Button honmei2015Button;
        public UnityEngine.UI.Button xmasPresent2016Button; //2016クリスマス差し替えイベント
        public UnityEngine.UI.Button honmei2017Button;
        public LWFPlayer rightArrow;
        public LWFPlayer leftArrow;
        public GameObject scroll;
    }

    public class CollectionGiftAction : Action<CollectionGiftView>
    {
        JsonObject _card;

        /// <summary>
        /// Arguments for this list; card must contain a "situations" array and a "card_id".
        /// </summary>
        public class Args : ActionArgs
        {
            public JsonObject card;

            public Args(JsonObject card)
            {
                this.card = card;
            }
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            //Bug #2033369 [回帰][カード情報][トーク][UI]スライドさせることで「クリックに関するメッセージ」のウィンドウが出る事がある
            //カード情報導入の影響
            yield return StartCoroutine(loadAsset("15121101"));
            // Each bundle load is yielded in turn, so the next starts only after the previous one
            // finishes.
            yield return StartCoroutine(loadAsset("16012901"));
            yield return StartCoroutine(loadAsset("17021001"));

            // Requires CollectionGiftAction.Args; the cast gives null for any other argument type.
            _card = (eventData.args as Args).card;

            //左右ボタンの表示
            view.leftArrow.gameObject.SetActive(false);
            view.rightArrow.gameObject.SetActive(false);

            //演出ボタン表示
            var situations = ((JsonArray)_card["situations"]).Select(row => (long)row).ToArray();
            // Any one of these three ids is enough to show the giri button.
            if (situations.Contains(15021401) || situations.Contains(16012901) || situations.Contains(17021001))
            {
                view.giriButton.gameObject.SetActive(true);
            }
            else
            {
                view.giriButton.gameObject.SetActive(false);
            }
            view.honmeiButton.gameObject.SetActive(situations.Contains(15021402));
            view.xmasPresentButton.gameObject.SetActive(situations.Contains(15121101));
            view.honmei2015Button.gameObject.SetActive(situations.Contains(16012902));
            view.xmasPresent2016Button.gameObject.SetActive(situations.Contains(16120902));
            view.honmei2017Button.gameObject.SetActive(situations.Contains(17021002));

            // Listeners are added whether or not each button is visible; a hidden button simply
            // cannot be clicked.
            view.giriButton.onClick.AddListener(OnPopup<CollectionGift15021401Action>);
            view.honmeiButton.onClick.AddListener(OnPopup<CollectionGift15021402Action>);
            view.xmasPresentButton.onClick.AddListener(OnPopup<CollectionGift15121101Action>);
            view.honmei2015Button.onClick.AddListener(OnPopup<CollectionGift16012902Action>);
            view.honmei2017Button.onClick.AddListener(OnPopup<CollectionGift17021002Action>);

            // This button fetches a scenario and opens a talk instead of a gift popup.
            view.xmasPresent2016Button.onClick.AddListener(() =>
                {
                    OnPopupXmasTalk();
                });

            view.closeButton.onClick.AddListener(() =>
                {
                    RemoveSelf();
                }
            );

            yield return StartCoroutine(SetArrow());
        }

        IEnumerator SetArrow()
        {
            //左右のボタンのセット
            var situations = ((JsonArray)_card["situations"]).Where(i => ((long)i == 15021401 || (long)i == 15021402 || (long)i == 15121101 || (long)i == 16012902 || (long)i == 16120902)).ToArray();
            //左右ボタンが出ない為に矢印あれきばくはつしろ～..!!
            if (situations.Length < 3)
            {
                // Clearing both references detaches the arrow players from the ScrollArrowBlinker
                // on the scroll object.
                var scroll = view.scroll.GetComponent<ScrollArrowBlinker>();
                scroll.rightArrow = null;
                scroll.leftArrow = null;
            }
            yield break;
        }

        /// <summary>
        /// Each click wraps the same _card in a new CollectionGiftActionArgs for the chosen popup
        /// type.
        /// </summary>
        void OnPopup<Type>() where Type : Brirezo.Core.Action
        {
            dispatcher.AddPopupAction<Type>(new CollectionGiftActionArgs(_card));
        }

        void OnPopupXmasTalk()
        {
            StartCoroutine(GetCardSituationScenario());
        }

        IEnumerator GetCardSituationScenario()
        {
            // The loading overlay stays open for the RPC and is closed before the talk popup is
            // added.
            Container.Get<ModalService>().OpenLoading();

            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(
                CardBook.GetCardSituationScenario((int)_card["card_id"], 16120902),
                response
            );

            // Views are collected before AddPopupAction, so only views that exist at that point
            // are later hidden and restored.
            var views = Object.FindObjectsOfType<Brirezo.Core.View>();

            Container.Get<ModalService>().CloseLoading();

            // The first callback deactivates every collected view; the second reactivates them and
            // restarts the my-page BGM.
            dispatcher.AddPopupAction<TalkAction>(
                new TalkAction.Args(response.result.dictionary, true, null, true), (_) =>
                {
                    foreach (var view in views)
                    {
                        view.gameObject.SetActive(false);
                    }
                },
                (_) =>
                {
                    foreach (var view in views)
                    {
                        view.gameObject.SetActive(true);
                    }
                    engine.sound.Bgm.PlayMypageBGM();
                }, 
                true,
                new Types.NullableColor(0f, 0f, 0f, 0f)
            );
        }

        /// <summary>
        /// Loads the bundle index first and then the bundle under "LwfdatasEvent/" plus _idStr,
        /// polling each frame until the request reports isDone.
        /// </summary>
        IEnumerator loadAsset(string _idStr)
        {
            var request = new Services.ParallelRequest();
            request.LoadIndex();
            request.LoadBundleAsync("LwfdatasEvent/" + _idStr);
            request.Request();
            while (!request.isDone) yield return null;
        }
    }
}
