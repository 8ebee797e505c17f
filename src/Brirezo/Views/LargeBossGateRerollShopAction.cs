/*
 * Runs the reroll-item exchange popup. It reads how many reroll items are needed and owned from
 * the passed dictionary, asks the server for the purchase lineup of the needed item, and lets the
 * user step through that lineup with the minus and plus buttons. m_selectIndex is the shared
 * cursor into m_shopLineUpList: every step rewrites the quantity and magic texts, and
 * ActiveButtons keeps the buttons consistent with the cursor. Replace opens the confirm popup for
 * the selected entry, and this popup closes itself when the confirm reports a purchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Or.Events;
using Or.Serialization;
using UniRx;
using UniLinq;

namespace Brirezo.Views
{
    public class LargeBossGateRerollShopAction : Brirezo.Core.Action<LargeBossGateRerollShopView>
    {
        private Args m_args;

        public class Args : ActionArgs
        {
            public readonly JsonDictionary rerollDict;
            
            public Args(JsonDictionary _rerollDict)
            {
                rerollDict = _rerollDict;
            }
        }

        public class Result : ActionResult
        {
        }



        private JsonDictionary m_Reroll_need_item;
        private JsonDictionary m_Reroll_has_item;

        private int m_selectIndex;


        private JsonCollection m_shopLineUp;
        private JsonDictionary[] m_shopLineUpList;
        private int m_shopLineUpCount;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // Args.rerollDict supplies "need_item" (with "need_quantity" and "item_id") and
            // "has_item", which is either a dictionary with "quantity" or a non-dictionary value
            // meaning none owned.
            m_args = eventData.args as Args;
            JsonDictionary _currentRerollDict = m_args.rerollDict;

            view.minusButton.interactable = false;
            
            if (_currentRerollDict != null)
            {
                m_Reroll_need_item = (JsonDictionary)_currentRerollDict["need_item"];
                view.NeedCount.text = (string)m_Reroll_need_item["need_quantity"];
                JsonObject has_item = _currentRerollDict["has_item"];
                // A non-dictionary has_item leaves m_Reroll_has_item null and shows 0 owned.
                if (!has_item.IsDictionary)
                {
                    m_Reroll_has_item = null;
                    view.HaveCount.text = "0";
                }
                else
                {
                    m_Reroll_has_item = (JsonDictionary)_currentRerollDict["has_item"];
                    view.HaveCount.text = (string)m_Reroll_has_item["quantity"];
                }
            }

            // The coroutine waits for the lineup call to finish before building the list, so the
            // buttons get listeners only after the data exists.
            RpcService.Response response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(ItemQuicklyShop.GetLineup((int)m_Reroll_need_item["item_id"]), response);

            // Each lineup entry is a dictionary holding "quantity", "magic", "item_name",
            // "item_id" and "image_id", as read here and in OnClickReplaceButton.
            m_shopLineUp = (JsonCollection)response.result;

            List<JsonDictionary> dictList = new List<JsonDictionary>();
            dictList = m_shopLineUp.Select(a => (JsonDictionary)a).ToList();
            m_shopLineUpCount = dictList.Count;

            // Copied into an array so the cursor can index entries directly.
            m_shopLineUpList = new JsonDictionary[m_shopLineUpCount];
            int _i = 0;
            foreach (JsonDictionary item in dictList)
            {
                m_shopLineUpList[_i] = item;
                _i++;
            }

            // The cursor starts at the first entry, matching the minus button disabled above;
            // entry 0 must exist, since its texts are read immediately.
            m_selectIndex = 0;
            //初期状態指定

            view.buyCount.text = m_shopLineUpList[m_selectIndex]["quantity"].ToString();
            view.magicNeedCount.text = m_shopLineUpList[m_selectIndex]["magic"].ToString();

            SetListener();
        }

        private void SetListener()
        {
            view.minusButton.onClick.AddListener(() => { OnClickMinusButton(); });
            view.plusButton.onClick.AddListener(() => { OnClickPlusButton(); });
            view.replaceButton.onClick.AddListener(() => { OnClickReplaceButton(); });
            view.header.closeButton.onClick.AddListener(() => { RemoveSelf(); });
        }

        #region ボタン

        private void OnClickMinusButton()
        {
            // At the lower bound the click only re-disables minus and leaves the cursor and texts
            // unchanged.
            if (m_selectIndex == 0)
            {
                m_selectIndex = 0;
                view.minusButton.interactable = false;
                return;
            }
            m_selectIndex--;
            view.buyCount.text = m_shopLineUpList[m_selectIndex]["quantity"].ToString();
            view.magicNeedCount.text = m_shopLineUpList[m_selectIndex]["magic"].ToString();
            ActiveButtons();
        }

        private void OnClickPlusButton()
        {
            // At or past the last entry the cursor is clamped to the last index and plus is
            // disabled. Example with one entry: the count is 1, so the last index is 0 and any
            // plus click lands here.
            if (m_selectIndex >= m_shopLineUpCount - 1)
            {
                m_selectIndex = m_shopLineUpCount - 1;
                view.plusButton.interactable = false;
                return;
            }
            m_selectIndex++;
            view.buyCount.text = m_shopLineUpList[m_selectIndex]["quantity"].ToString();
            view.magicNeedCount.text = m_shopLineUpList[m_selectIndex]["magic"].ToString(); ;
            ActiveButtons();
        }

        /// <summary>
        /// Example with three entries: index 0 enables only plus, index 1 enables both, and index 2
        /// enables only minus. Index 0 is tested first, so with a single entry minus ends off and
        /// plus on.
        /// </summary>
        private void ActiveButtons()
        {
            if (m_selectIndex == 0)
            {
                view.minusButton.interactable = false;
                view.plusButton.interactable = true;
            }
            else if (m_selectIndex >= m_shopLineUpCount - 1)
            {
                view.plusButton.interactable = false;
                view.minusButton.interactable = true;
            }
            else
            {
                view.plusButton.interactable = true;
                view.minusButton.interactable = true;
            }
        }

        private void OnClickReplaceButton()
        {
            // Packs the selected entry's magic cost, quantity, name, id and image id in the order
            // the confirm Args constructor expects.
            var _Args = new LargeBossGateRerollShopConfirmAction.Args(
                (int)m_shopLineUpList[m_selectIndex]["magic"],
                (int)m_shopLineUpList[m_selectIndex]["quantity"],
                (string)m_shopLineUpList[m_selectIndex]["item_name"],
                (int)m_shopLineUpList[m_selectIndex]["item_id"],
                (int)m_shopLineUpList[m_selectIndex]["image_id"]);

            // A non-null result comes from the confirm popup's purchase path, which closes with a
            // new Result; this shop then closes too.
            dispatcher.AddPopupAction<LargeBossGateRerollShopConfirmAction>(_Args, null, (r) => 
            {
                if(r != null)
                {
                    RemoveSelf();
                }
            });
        }

        #endregion

    }
}
