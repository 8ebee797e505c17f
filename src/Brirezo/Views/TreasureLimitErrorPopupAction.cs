/*
 * Drives a popup shown when the treasure count is at its limit. It writes the current count in red
 * over the maximum, and it closes with a Result whose isOK says whether OK or Cancel was pressed.
 */
using Brirezo.Core;
using System.Collections;
using UniRx;

namespace Brirezo.Views
{
    public class TreasureLimitErrorPopupAction : Action<TreasureLimitErrorPopupView>
    {
        public class Result : ActionResult
        {
            public bool isOK;
            public Result(bool _isOK)
            {
                isOK = _isOK;
            }
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            var status = engine.user.status;
            // Example: 100 of 100 renders as a red 100 followed by /100 through rich-text tags.
            view.treasureCount.text = $"<color=red>{status.treasure_count}</color>/{status.max_treasure_count}";
            yield break;
        }

        void OnViewAdd()
        {
            view.okButton.OnClickAsObservable().Subscribe(_ => OnClickOkButton());
            view.cancelButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
        }

        void OnClickOkButton()
        {
            RemoveSelf(new Result(true));
        }

        void OnClickCancelButton()
        {
            RemoveSelf(new Result(false));
        }
    }
}
