/*
 * Two-choice confirmation popup. OnViewLoad wires three buttons. Confirm calls RemoveSelf with an
 * empty Result, while cancel and the header's close button call RemoveSelf with no arguments. The
 * two outcomes differ only in whether a Result is passed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.DI;

using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Models;
using Brirezo.Helpers;
using Or.Serialization;
using Brirezo.Views;

namespace Brirezo.Views
{
    public class Event16122801SuspendPopupAction : Action<Event16122801SuspendPopupView>
    {
        public new class Result : ActionResult
        {
            public Result()
            {
            }
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            view.ConfirmButton
                .OnClickAsObservable()
                .Subscribe(_ => {
                    OnConfirm();
                });

            view.CancelButton
                .OnClickAsObservable()
                .Subscribe(_ => {
                    OnCancel();
                });

            view.header.closeButton
                .OnClickAsObservable()
                .Subscribe(_ => {
                    OnCancel();
                });
            yield break;
        }

        void OnConfirm()
        {
            RemoveSelf(new Result());
        }

        void OnCancel()
        {
            RemoveSelf();
        }
    }
}
