/*
 * Confirms buying the selected reroll lineup entry with magic. On load it fills in the icon, name
 * and quantity, then compares the user's magic with the cost to show either the sufficiency panel
 * or the shortage panel. The sufficiency button sends the buy RPC. When that call answers, it
 * broadcasts "OnRerollItemBought" and closes with a Result, which the shop popup reads as a
 * completed purchase. The shortage button opens a magic shop popup chosen by platform.
 */
using System;
using System.Collections;
using Or.DI;
using Or.Serialization;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Types;
using UnityEngine.UI;
using UniRx;
using UnityEngine;
using Brirezo.Views.ResourceFoodShop;
using System.Collections.Generic;
using UniLinq;
using DI = Or.DI;

namespace Brirezo.Views
{
    public class LargeBossGateRerollShopConfirmAction : Brirezo.Core.Action<LargeBossGateRerollShopConfirmView>
    {
        public class Args : ActionArgs
        {
            public readonly int buy_item_magic;
            public readonly int buy_item_quantity;
            public readonly string buy_item_name;
            public readonly int buy_item_id;
            public readonly int buy_item_image_id;

            public Args(int buy_item_magic,int buy_item_quantity, string buy_item_name, int buy_item_id, int buy_item_image_id)
            {
                this.buy_item_magic = buy_item_magic;
                this.buy_item_quantity = buy_item_quantity;
                this.buy_item_name = buy_item_name;
                this.buy_item_id = buy_item_id;
                this.buy_item_image_id = buy_item_image_id;
            }
        }

        public class Result : ActionResult
        {
        }

        /// <summary>
        /// Set in OnViewLoad and read by every later step, including the buy call.
        /// </summary>
        private Args m_args;
        private UserResource m_userResource;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;
            view.icon.Load(ImageHelper.GetItemIconPath(m_args.buy_item_id));
            Initialize();
            yield break;
        }

        private void OnViewAdd()
        {
            SetListener();
        }

        private void Initialize()
        {
            m_userResource = engine.user.resource;

            view.txt_itemCount.text = " x" + m_args.buy_item_quantity;
            view.txt_itemName.text = m_args.buy_item_name;

            // Equal magic counts as enough. Example: a cost of 100 with 120 magic shows the
            // sufficiency panel with 100; with 80 magic the shortage panel shows need 100 and have
            // 80.
            if (m_userResource.magic >= m_args.buy_item_magic)
            {
                view.sufficiency.gameObject.SetActive(true);
                view.shortage.gameObject.SetActive(false);
                view.sufficiency.needMagicCount.text = m_args.buy_item_magic.ToString();
            }
            else
            {
                view.sufficiency.gameObject.SetActive(false);
                view.shortage.gameObject.SetActive(true);
                view.shortage.needMagicCount.text = m_args.buy_item_magic.ToString();
                view.shortage.haveMagicCount.text = m_userResource.magic.ToString();
            }
        }

        private void SetListener()
        {
            view.sufficiency.button.onClick.AddListener(() => { OnClickResourceBuyButton(); });
            view.shortage.button.onClick.AddListener(() => { OnClickSpBuyButton(); });
            view.header.closeButton.onClick.AddListener(() => { RemoveSelf(); });
        }

        private void OnClickResourceBuyButton()
        {
            // The loading modal stays up until OnBought closes it, and the button is disabled
            // first so repeated taps cannot send a second buy request.
            DI.Container.Get<ModalService>().OpenLoading();
            view.sufficiency.button.interactable = false;
            ItemQuicklyShopBuy();
        }

        private void ItemQuicklyShopBuy()
        {
            // Buys buy_item_quantity units of buy_item_id; OnBought runs on the response without
            // inspecting its content.
            engine.rpc.Call(ItemQuicklyShop.Buy(m_args.buy_item_id,m_args.buy_item_quantity), OnBought);
        }

        private void OnBought(JsonObject result)
        {
            // Other listeners learn of the purchase through this broadcast name before the popup
            // closes.
            dispatcher.BroadcastEvent("OnRerollItemBought");
            DI.Container.Get<ModalService>().CloseLoading();
            // This non-null Result is what makes the calling shop popup close as well.
            RemoveSelf(new Result());
        }

        private void OnClickSpBuyButton()
        {
            // Disabled before opening the shop so a second tap cannot stack another popup.
            view.shortage.button.interactable = false;
            //プラットフォームごと表示するビューの切替
            if (engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
            {
                // This confirm popup closes whenever the shop popup finishes, whatever its result.
                dispatcher.AddPopupAction<AppleShopAction>(null, null, (_result) => RemoveSelf());
            }
            else
            {
                dispatcher.AddPopupAction<MagicShopAction>(null, null, (_result) => RemoveSelf());
            }
        }
    }
}
