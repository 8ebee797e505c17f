/*
 * Maps the scenario skip popup's close and cancel buttons to CancelEvent and its skip button to
 * SkipEvent. The subscriptions are made in OnViewAdd.
 */
using UnityEngine;
using UniRx;

namespace Brirezo.Views
{
    public class BattleScenarioSkipPopupAction : Brirezo.Core.Action<BattleScenarioSkipPopupView>
    {
        public event System.Action CancelEvent;
        public event System.Action SkipEvent;
        
        void OnViewAdd()
        {
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
            view.cancelButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
            view.skipButton.OnClickAsObservable().Subscribe(_ => OnClickSkipButton());
        }

        void OnClickCancelButton()
        {
            CancelEvent();
        }
        
        void OnClickSkipButton()
        {
            // The event is invoked directly, so a handler must be attached first.
            SkipEvent();
        }
    }
}
