/*
 * Turns clicks on the continue popup's close, cancel and recovery buttons into events. Close and
 * cancel both raise CancelEvent, and recovery raises RecoveryEvent.
 */
using UnityEngine;
using UniRx;

namespace Brirezo.Views
{
    public class BattleContinuePopupAction : Brirezo.Core.Action<BattleContinuePopupView>
    {
        public event System.Action CancelEvent;
        public event System.Action RecoveryEvent;
        
        void OnViewAdd()
        {
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
            view.cancelButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
            view.recoveryButton.OnClickAsObservable().Subscribe(_ => OnClickRecoveryButton());
        }

        void OnClickCancelButton()
        {
            // The event is invoked directly, so a handler must be subscribed before the first
            // click.
            CancelEvent();
        }
        
        void OnClickRecoveryButton()
        {
            RecoveryEvent();
        }
    }
}
