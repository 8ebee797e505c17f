/*
 * Shows a single-button notice. Pressing the confirm button closes the popup through RemoveSelf
 * with an empty Result, which carries no data beyond signalling the confirm.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Models;
using Brirezo.Services;

namespace Brirezo.Views
{
    public class LargeBossReturnPopupAction : Action<LargeBossReturnPopupView> {
        public class Result : ActionResult {
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // 確認ボタンが押された時
            view.ConfirmButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnConfirm();
            });
            yield break;
        }

        private void OnConfirm()
        {
            RemoveSelf(new Result());
        }
    }
}
