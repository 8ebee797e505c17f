/*
 * Shows a check popup with three ways out, each of which closes it: ConfirmButton closes with no
 * result, SetButton with isSet true, and the header close button with isSet false. Callers
 * therefore receive either a null result, a true flag or a false flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UniRx;
using Brirezo.Core;

namespace Brirezo.Views
{
    public class LargeBossGateNoSetCheckPopupAction : Brirezo.Core.Action<LargeBossGateNoSetCheckPopupView>
    {
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            view.ConfirmButton.OnClickAsObservable().Subscribe(_ => OnConfirm());
            view.SetButton.OnClickAsObservable().Subscribe(_ => OnSet());
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnCancel());

            yield break;
        }

        private void OnConfirm()
        {
            RemoveSelf();
        }

        private void OnSet()
        {
            RemoveSelf(new Result(true));
        }

        private void OnCancel()
        {
            RemoveSelf(new Result(false));
        }

        /// <summary>
        /// Tells set apart from cancel; the plain confirm path sends no Result at all.
        /// </summary>
        public class Result : ActionResult
        {
            public bool isSet;

            public Result(bool isSet)
            {
                this.isSet = isSet;
            }
        }
    }
}
