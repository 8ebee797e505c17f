using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Net;


namespace Brirezo.Views
{
    /// <summary>
    /// Popup that spends magic stones on a resource pack described by the shop info; closes with a
    /// Result carrying the server's boolean reply.
    /// </summary>
    public class TerritoryBuyResourceAction : Action<TerritoryBuyResourceView>
    {
        public class Args : ActionArgs
        {
            public readonly JsonDictionary shopInfo;
            public readonly string resourceName;

            public Args(JsonDictionary shopInfo, string resourceName)
            {
                this.shopInfo = shopInfo;
                this.resourceName = resourceName;
            }
        }

        public class Result : ActionResult
        {
            public bool success;

            public Result(bool success)
            {
                this.success = success;
            }
        }

        private Args m_args;

        private Brirezo.Models.UserResource m_userResource;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;
            
            Initialized();

            yield break;
        }

        private void OnViewAdd()
        {
            view.closeButton.onClick.AddListener(() => {
                OnClickCloseButton();
            });

            view.recoverButton.onClick.AddListener (() => {
                OnClickRecoverButton();
            });

            view.spBuyButton.onClick.AddListener (() => {
                OnClickSpBuyButton();
            });
        }

        private void Initialized()
        {
            m_userResource = engine.user.resource;

            // Both sides are cast to int, so shopInfo must hold a numeric "consume_magic"; the
            // view is told whether the current magic covers that cost.
            if ((int)m_userResource.magic >= (int)m_args.shopInfo ["consume_magic"]) {
                view.SetResourceDetail(true);
            } else {
                view.SetResourceDetail(false);
            }

            view.resourceIcon.Initialize (m_args.resourceName);
            view.needCount.text = m_args.shopInfo ["consume_magic"].ToString ();
            // The shop info is indexed by the resource name itself, so it must hold a key matching
            // resourceName, for example "wood".
            view.resourceCount.text = "+" + m_args.shopInfo [m_args.resourceName].ToString ();

            // Unknown resource names leave the label text as it already was.
            switch(m_args.resourceName)
            {
            case "food":
                view.resourceName.text = "食料";
                break;
            case "wood":
                view.resourceName.text = "木材";
                break;
            case "iron":
                view.resourceName.text = "鉄材";
                break;
            case "stone":
                view.resourceName.text = "石材";
                break;
            default:
                break;

            }
        }
            
        void OnClickCloseButton()
        {
            RemoveSelf();
        }

        void OnClickRecoverButton()
        {
            ResourceBuy ();
        }


        /// <summary>
        /// 資源の購入.
        /// </summary>
        private void ResourceBuy()
        {
            var exchange = m_args.shopInfo;
            // Sends the goods id and the magic cost taken from the same shop info that was shown
            // on screen.
            engine.rpc.Call(Resource.Buy((int)exchange["resource_goods_id"], (int)exchange["consume_magic"]), OnRpcResourceBuy);
        }

        private void OnRpcResourceBuy(JsonObject result)
        {
            // The RPC reply is cast straight to bool, so the server must answer with a boolean for
            // this popup to close with a Result.
            RemoveSelf(new Result((bool)result));
            return;
        }

        /// <summary>
        /// Opens the shop for buying magic stones.
        /// </summary>
        void OnClickSpBuyButton()
        {
            // App Store builds use a separate shop popup; either way, closing it re-runs
            // Initialized so the affordability state reflects any magic bought.
            if (engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.APPSTORE) {
                dispatcher.AddPopupAction<AppleShopAction>(
                    null,
                    null,
                    delegate(Brirezo.Core.ActionResult r) {
                        Initialized();
                    }
                );
            } else {
                dispatcher.AddPopupAction<MagicShopAction>(
                    null,
                    null,
                    delegate(Brirezo.Core.ActionResult r) {
                        Initialized();
                    }
                );
            }
           
        }
    }

}
