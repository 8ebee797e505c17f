/*
 * Maps the round confirm popup's close and cancel buttons to CancelEvent and its withdrawal button
 * to WithdrawalEvent. The subscriptions are made in OnViewAdd.
 */
using UnityEngine;
using UniRx;

namespace Brirezo.Views
{
    public class BattleRoundConfirmPopupAction : Brirezo.Core.Action<BattleRoundConfirmPopupView>
    {
        public event System.Action CancelEvent;
        public event System.Action WithdrawalEvent;
        
        void OnViewAdd()
        {
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
            view.cancelButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
            view.withdrawalButton.OnClickAsObservable().Subscribe(_ => OnClickWithdrawalButton());
        }

        void OnClickCancelButton()
        {
            CancelEvent();
        }
        
        void OnClickWithdrawalButton()
        {
            // The event is raised without a null check, so a subscriber is needed before the
            // button is used.
            WithdrawalEvent();
        }
    }
}
