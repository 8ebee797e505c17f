/*
 * Controls the scenario close-confirmation popup. When the view loads, the header close button and
 * the cancel button end the popup with a false result, and the close button ends it with a true
 * result; RemoveSelf hands the Result back.
 */
using System.Collections;
using UniRx;
using Brirezo.Core;

namespace Brirezo.Views
{
    public class ScenarioClosePopupAction : Action<ScenarioClosePopupView>
    {
        /// <summary>
        /// Hides the base Result; success is true only when the close button was pressed.
        /// </summary>
        public new class Result : ActionResult
        {
            public bool success;
            public Result(bool success)
            {
                this.success = success;
            }
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
            view.cancelButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
            view.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
            // No asynchronous loading is needed, so the coroutine ends at once.
            yield break;
        }

        private void OnClickCancelButton()
        {
            RemoveSelf(new Result(false));
        }

        private void OnClickCloseButton()
        {
            RemoveSelf(new Result(true));
        }
    }
}
