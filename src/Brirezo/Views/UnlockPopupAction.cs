/*
 * Drives the unlock popup. On view load it reads the item passed in Args, wires the unlock, cancel
 * and header close buttons, and shows the owned quantity. Cancel and the header close return
 * Result(false), and the unlock button returns Result(true). The unlock button is left clickable
 * only when at least one item is owned.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Core;
using Brirezo.Queries;
using Brirezo.Models;
using Or.Serialization;
using Brirezo.Views;
using Brirezo.Helpers;
using Brirezo.Services;
using UnityEngine;
using Or.DI;
using Brirezo.Components;

namespace Brirezo.Views
{
    public class UnlockPopupAction : Core.Action<UnlockPopupView>
    {
        #region [define]
        public class Result : ActionResult
        {
            /// <summary>
            /// True when the unlock button was chosen and false for either way of closing.
            /// </summary>
            public bool success;

            /// <summary>
            /// 結果
            /// </summary>
            /// <param name="success">true？解放：キャンセル</param>
            public Result(bool success)
            {
                this.success = success;
            }
        }

        public class Args : ActionArgs
        {
            public readonly JsonDictionary item = new JsonDictionary();

            /// <summary>
            /// 解放に使うアイテムの情報
            /// </summary>
            public Args(
                JsonDictionary _item)
            {
                this.item = _item;
            }
        }
        #endregion


        private UnlockPopupAction.Args m_Args;


        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // The args must be an Args instance; otherwise m_Args is null and SetItem throws on
            // the item lookup.
            m_Args = eventData.args as Args;
            SetListener();
            SetItem();

            yield break;
        }

        /// <summary>
        /// リスナー登録
        /// </summary>
        private void SetListener()
        {
            view.unlockButton.onClick.AddListener(OnClickUnlockButton);
            view.cancelButton.onClick.AddListener(OnClickClose);
            view.header.closeButton.onClick.AddListener(OnClickClose);
        }

        /// <summary>
        /// アイテムの現在の所持数を表示
        /// </summary>
        private void SetItem()
        {
            // A null quantity counts as 0; e.g. 3 shows white text, an enabled button and no
            // caution, while 0 shows red text, a disabled button and the caution.
            int quantity = m_Args.item["quantity"] == null ? 0 : (int)m_Args.item["quantity"];

            // Negative quantities are treated as not unlockable as well.
            var isUnlockable = quantity > 0;

            view.haveCount.text = quantity.ToString();
            view.haveCount.color = !isUnlockable ? Color.red : Color.white;
            view.unlockButton.interactable = isUnlockable;
            view.caution.SetActive(!isUnlockable);
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        private void OnClickClose()
        {
            RemoveSelf(new Result(false));
        }

        /// <summary>
        /// 解放を選択して閉じる
        /// </summary>
        private void OnClickUnlockButton()
        {
            RemoveSelf(new Result(true));
        }
    }
}
