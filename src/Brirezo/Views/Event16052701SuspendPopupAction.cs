/*
 * Confirmation popup: confirm closes it with an empty Result, while cancel or the header close
 * button closes it with null, so the caller can tell the two apart.
 */
using System.Collections;
using Brirezo.Core;
using UniRx;

namespace Brirezo.Views
{
    public class Event16052701SuspendPopupAction : Action<Event16052701SuspendPopupView>
    {
        public class Result : ActionResult { }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            view.ConfirmButton.OnClickAsObservable().Subscribe(_ => OnConfirm());
            view.CancelButton.OnClickAsObservable().Subscribe(_ => OnCancel());
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnCancel());
            yield break;
        }

        private void OnConfirm()
        {
            RemoveSelf(new Result());
        }
        private void OnCancel()
        {
            RemoveSelf(null);
        }
    }
}
