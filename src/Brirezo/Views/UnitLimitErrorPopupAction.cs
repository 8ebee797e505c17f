/*
 * Popup that shows the unit count against its maximum and offers three exits. Close removes the
 * popup, compose moves to the compose action, and dismissal moves to the all-unit list.
 */
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Views;
using Or.Serialization;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class UnitLimitErrorPopupAction : Action<UnitLimitErrorPopupView>
    {
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            UserStatus status = engine.user.status;
            // Uses rich-text markup: 300 cards with a maximum of 300 shows
            // "<color=red>300</color>/300", with only the current count in red.
            view.unitCount.text = "<color=red>" + status.cardCount + "</color>/" + status.maxCardCount;
            yield break;
        }

        private void OnViewAdd()
        {
            view.header.closeButton.OnClickAsObservable().Subscribe(_ =>
            {
                RemoveSelf();
            });

            //合成ボタンおした
            view.composeButton.OnClickAsObservable().Subscribe(_ =>
            {
                dispatcher.MoveAction<ComposeAction>();
            });

            view.dismissalButton.OnClickAsObservable().Subscribe(_ =>
            {
                dispatcher.MoveAction<AllUnitAction>();
            });
        }

        private void OnClickCloseButton()
        {
            RemoveSelf();
        }

    }
}
