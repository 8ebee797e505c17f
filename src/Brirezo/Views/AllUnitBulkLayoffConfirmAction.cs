/*
 * Defines the bulk layoff confirmation popup. The view holds the widgets; the action lists the
 * chosen cards, totals the items they yield, performs the sale and plays a dismissal animation for
 * each card. OnViewLoad reads the cards from Args, preloads a voice clip for the last card, fills
 * the list and item summary, and sets the rarity and level warning flags. Pressing layoff runs
 * Execlayoffs, behind a warning popup when a flag is set. LoadLayoffs sends the sale and builds
 * one panel per card, AnimateLayoffs slides the panels away one by one, and FinalizeLayoffs closes
 * the popup with a Result that holds the cards. Cancel closes with null cards and isCancel set to
 * true.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Core;
using System;
using UniLinq;
using System.Collections;
using Brirezo.Models;
using Brirezo.Helpers;
using Brirezo.Queries;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Views.AllUnit;
using System.Collections.Generic;
using Brirezo.Types;

namespace Brirezo.Views
{
    /// <summary>
    /// Scene references for the popup. featherItem shows the summed CardPriceItems reward, and
    /// getItemArea holds the Image slots for the per-job price items.
    /// </summary>
    public class AllUnitBulkLayoffConfirmView : Brirezo.Core.View
    {
        public Brirezo.Components.PopupHeader header;
        public GameObject body;
        public GameObject panels;
        public UnityEngine.UI.Button overlay;
        public Brirezo.Components.CardBoxList cardBoxList;
        public GameObject getItemArea;
        public GameObject featherItem;
        public ImageLazyLoader featherItemloader;
        public Text featherItemText;
        public Text featherItemNameText;
        public UnityEngine.UI.Button layoffButton;
        public AllUnitLayoffPanel m_layoffPanelPrefab;
        public Or.UI.LWFPX LWF_STAMP;
    }

    public class AllUnitBulkLayoffConfirmAction : Brirezo.Core.Action<AllUnitBulkLayoffConfirmView>
    {
        public class Args : Brirezo.Core.ActionArgs
        {
            /// <summary>
            /// Must be non-empty, because OnViewLoad and AnimateLayoffs index its last element.
            /// </summary>
            public Card[] cards;
            
            public Args(Card[] cards)
            {
                this.cards = cards;
            }
        }

        /// <summary>
        /// A cancel carries null cards with isCancel true; a finished layoff carries the original
        /// cards.
        /// </summary>
        public class Result : Brirezo.Core.ActionResult
        {
            public Card[] cards;
            public bool isCancel;
            public Result(Card[] cards, bool _isCancel = false)
            {
                this.cards = cards;
                this.isCancel = _isCancel;
            }
        }
        
        private Card[] m_cards;
        private bool isRarityWarning = false; // 素材に秘伝以上のカードが含まれているかどうかのフラグ
        private bool isLvWarning = false; // 素材に2以上のカードが含まれているかどうかのフラグ
        /// <summary>
        /// Guards FinalizeLayoffs so it runs once, whether it is reached at the end of the
        /// animation or by an overlay tap.
        /// </summary>
        private bool isFinalize = false;
        private bool isSkipMode = false;
        /// <summary>
        /// True only from the moment the panels are built until finalize, so overlay taps before
        /// that are ignored.
        /// </summary>
        private bool isSkipButton = false;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            yield return null;

            var args = eventData.args as Args;
            this.m_cards = args.cards;
            // Uses the id of the last card in the array, which is the same card whose voice
            // AnimateLayoffs plays at the end.
            yield return Or.DI.Container.Get<SoundService>().Voice.LoadVoiceWait(
                new int[] { (int)m_cards[(m_cards.Length - 1)].cardId },
                new string[] { "v010" }
            );

            view.header.backButton.interactable = false;
            view.header.closeButton.interactable = true;
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => this.OnClickCancelButton());
            view.layoffButton.OnClickAsObservable().Subscribe(_ => this.OnClickLayoffButton());
            
            view.cardBoxList.Initialize();
            view.cardBoxList.Refresh(m_cards);

            // 進化素材カウント
            int featherCount = 0;
            long featheImageId = 0;
            string featherName = string.Empty;

            foreach (var card in m_cards)
            {
                // 進化素材以上が含まれている場合警告を表示させる
                if (card.rarity >= 3) isRarityWarning = true;

                // Any card above level 1 or with a transmigration count above zero triggers the
                // level warning.
                if (card.level >= 2 || card.transmigrationCount > 0) isLvWarning = true;

                var master = Or.DI.Container.Get<MasterService>();
                // The lookup is keyed by rarity; a rarity with no entry adds nothing.
                var item = master.Get<CardPriceItems>().Get((int)card.rarity);
                if(item != null)
                {
                    featherCount = featherCount + item.Quantity;
                    featheImageId = item.ImageId;
                    featherName = item.ItemName;
                }
            }

            if (featherCount > 0)
            {
                view.featherItem.SetActive(true);
                view.featherItemloader.Load(ImageHelper.GetItemIconPath((int)featheImageId));
                view.featherItemText.text = "x" + featherCount.ToString();
                view.featherItemNameText.text = featherName;
            }
            else
            {
                view.featherItem.SetActive(false);
            }
            
            var images = view.getItemArea.GetComponentsInChildren<Image>();
            var items = this.GetPriceItems(m_cards).ToArray();
            // Each Image slot takes one distinct price item. For example, with 3 slots and 2
            // items, the third slot is disabled, its load stopped and its object deactivated.
            for (var i = 0; i < images.Length; i++)
            {
                var image = images[i];
                var loader = image.GetComponent<ImageLazyLoader>();

                var quantity = image.GetComponentInChildren<Text>();

                if (i < items.Length)
                {
                    var item = items[i];
                    image.enabled = true;
                    loader.Load(ImageHelper.GetItemIconPath(item.Key));
                    quantity.enabled = true;
                    quantity.text = "x" + item.Value.ToString();
                }
                else
                {
                    image.enabled = false;
                    loader.Stop();
                    quantity.enabled = false;
                    image.gameObject.SetActive(false);
                }
            }

            // The overlay stays hidden until AnimateLayoffs shows it. Its taps can finalize early
            // only while isSkipButton is set.
            view.overlay.gameObject.SetActive(false);
            view.overlay.OnClickAsObservable().Subscribe(_ => this.OnSkipAnimateLayoff());
        }

        private void OnClickCancelButton()
        {
            this.RemoveSelf(new Result(null, true));
        }
        private void OnClickLayoffButton()
        {
            if (isRarityWarning || isLvWarning)
            {
                var args = new AllUnitBulkLayoffWarningPopupAction.Args(isRarityWarning, isLvWarning);
                // The layoff continues only when the warning popup returns its own Result type;
                // any other result abandons it.
                this.dispatcher.AddPopupAction <AllUnitBulkLayoffWarningPopupAction>(args, null, r =>
                { 
                    var result = r as AllUnitBulkLayoffWarningPopupAction.Result;
                    if (null != result)
                    {
                        this.StartCoroutine(this.Execlayoffs());
                    }
                }, true);
            }
            else
            {
                this.StartCoroutine(this.Execlayoffs());
            }
        }

        private IEnumerator Execlayoffs()
        {
            var panels = new List<AllUnitLayoffPanel>();
            // The sale and panel creation finish before the animation starts, and finalize runs
            // only after the animation completes.
            yield return StartCoroutine(LoadLayoffs(panels));
            yield return StartCoroutine(AnimateLayoffs(panels));
            FinalizeLayoffs();
        }

        private IEnumerator LoadLayoffs(List<AllUnitLayoffPanel> panels)
        {
            var cardSeqIds = m_cards.Select(i => i.cardSeqId).ToArray();
            var modal = Or.DI.Container.Get<ModalService>();
            modal.OpenLoading();
            
            // Waits for the server sale of all cardSeqIds before any panel is built, with the
            // loading modal shown during the wait.
            yield return engine.rpc.CallWait(CardBox.Sale(cardSeqIds));

            //ここでスタンプ生成
            view.LWF_STAMP.Init();

            foreach (var card in m_cards)
            {
                // Each panel starts fully transparent and is named after the card's seq id.
                var panel = Instantiate(view.m_layoffPanelPrefab);
                panel.alpha = 0;
                panel.SetCard(card, view.LWF_STAMP, false);
                panel.transform.SetParent(view.panels.transform);
                panel.gameObject.name = card.cardSeqId.ToString();
                panels.Add(panel);
            }
            // Reversed so that the last card's panel is at index 0 and is animated first.
            panels.Reverse();
            view.header.rightButton.interactable = false;
            view.body.SetActive(false);

            isSkipButton = true;
            modal.CloseLoading();
        }

        private IEnumerator AnimateLayoffs(List<AllUnitLayoffPanel> panels)
        {
            float offset = 5;
            for (var i = 0; i < panels.Count; i++)
            {
                panels[i].alpha = 1;
                // Stacks the panels downward, each 5 units below the previous one; index 2 sits at
                // -10.
                panels[i].transform.localPosition = Vector3.down * offset * i;
            }

            view.overlay.gameObject.SetActive(true);

            for (var i = 0; i < panels.Count; i++)
            {
                if (this.isSkipMode) yield break;
            
                engine.sound.Se.Play(SystemSoundType.Codes.PAPER_SLIDE, once: true);

                var curr = panels[i];
                // The next panel is made visible and active before the current one leaves, so it
                // shows underneath.
                var next = ((i + 1) >= panels.Count) ? null : panels[(i + 1)];
                curr.alpha = 1;
                if(null != next)
                {
                    next.alpha = 1;
                    next.UIsetActive(true);
                }
                yield return StartCoroutine(curr.AnimateApproval());

                var stime = Time.time;
                while (true)
                {
                    var elapsed = Time.time - stime;
                    float progress = 0;
                    if(this.isSkipMode)
                    {
                        progress = 1;
                    }
                    else
                    {
                        // Fades the panel over half a second while sliding it to (-50, -50). At
                        // 0.25 seconds, progress is 0.5, the position is (-25, -25) and alpha is
                        // 0.5.
                        progress = Mathf.Min(elapsed / .5f, 1);
                        curr.transform.localPosition = new Vector3(-50 * progress, -50 * progress, 0);
                        curr.alpha = 1 - progress;
                        curr.getStampLWF().getLWFMovie().SetAlpha(1 - progress);
                    }
                    yield return null;

                    // Checked after the yield, so the fully faded frame is shown before the panel
                    // and its stamp are turned off.
                    if (progress >= 1)
                    { 
                        curr.getStampLWF().getLWFMovie().SetAlpha(0);
                        curr.getStampLWF().gameObject.SetActive(false);
                        curr.alpha = 0;
                        curr.gameObject.SetActive(false);
                        break;
                    }
                }

                // Moves each remaining active panel up by one offset so the stack closes the gap
                // left by the removed panel.
                for (var j = i + 1; j < panels.Count; j++)
                {
                    if(panels[j].isActiveAndEnabled)
                    {
                        panels[j].transform.localPosition += Vector3.up * offset;
                    }
                }
            }
            Or.DI.Container.Get<SoundService>().Voice.Play((int)m_cards[(m_cards.Length - 1)].cardId, "v010");
        }

        /// <summary>
        /// Opens the loading modal, disables further skips and stops every coroutine on this
        /// action, including a running animation, before returning the cards.
        /// </summary>
        private void FinalizeLayoffs()
        {
            if (false == this.isFinalize)
            {
                Or.DI.Container.Get<ModalService>().OpenLoading();
                this.isFinalize = true;
                isSkipButton = false;
                this.StopAllCoroutines();
                this.RemoveSelf(new Result(m_cards));
            }
        }
        
        /// <summary>
        /// Consumes the tap flag first, so repeated overlay taps call FinalizeLayoffs at most once
        /// from here.
        /// </summary>
        private void OnSkipAnimateLayoff()
        {
            if(isSkipButton)
            {
                isSkipButton = false;
                if (!isSkipMode)
                {
                    this.FinalizeLayoffs();
                }
            }
        }

        /// <summary>
        /// Groups by job price item image id. Two cards whose jobs give image 7 with quantities 1
        /// and 2 yield {7: 3}.
        /// </summary>
        private Dictionary<int, int> GetPriceItems(Card[] cards)
        {
            var items = new Dictionary<int, int>();
            foreach (var card in cards)
            {
                // アイテム取得
                var job = card.GetJob();
                if (!items.ContainsKey((int)job.priceItemImageId)) items.Add((int)job.priceItemImageId, 0);
                items[(int)job.priceItemImageId] += job.priceItemQuantity;
            }
            return items;
        }
    }
}
