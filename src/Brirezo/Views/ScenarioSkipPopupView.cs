/*
 * Declares the skip confirmation popup's view and its action. Both the header close button and the
 * cancel button raise CancelEvent, and the skip button raises SkipEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using UniRx;

namespace Brirezo.Views
{
    public class ScenarioSkipPopupView : Brirezo.Core.View
    {
        public PopupHeader header;
        public Button cancelButton;
        public Button skipButton;
    }

    public class ScenarioSkipPopupAction : Action<BattleScenarioSkipPopupView>
    {
        public event System.Action CancelEvent;
        public event System.Action SkipEvent;

        private void OnViewAdd()
        {
            // The close button and the cancel button share one handler, so closing the popup
            // counts as cancelling.
            view.header.closeButton.OnClickAsObservable().Subscribe((_) => {
                OnClickCancelButton();
            });
            view.cancelButton.OnClickAsObservable().Subscribe((_) => {
                OnClickCancelButton();
            });
            view.skipButton.OnClickAsObservable().Subscribe((_) => {
                OnClickSkipButton();
            });
        }

        private void OnClickCancelButton()
        {
            CancelEvent();
        }

        private void OnClickSkipButton()
        {
            SkipEvent();
        }
    }
}
