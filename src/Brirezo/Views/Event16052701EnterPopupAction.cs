/*
 * Shows how much food entry needs, and ends with a Result on confirm or with null on cancel or
 * close.
 */
using System.Collections;
using Brirezo.Core;
using Brirezo.Services;
using UniRx;
using UnityEngine;

namespace Brirezo.Views
{
    /// <summary>
    /// Entry confirmation. If food is below need_resource, the food shop opens first, and entry
    /// then goes ahead once the shop closes with enough food; otherwise it ends as cancelled.
    /// </summary>
    public class Event16052701EnterPopupAction : Action<Event16052701EnterPopupView>
    {
        private Args m_args;

        public class Args : ActionArgs
        {
            public readonly int need_resource;
            public readonly int food;
            public Args(int food, int need_resource)
            {
                this.food = food;
                this.need_resource = need_resource;
            }
        }

        public class Result : ActionResult { }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;

            view.ConfirmButton.OnClickAsObservable().Subscribe(_ => OnConfirm());
            view.CancelButton.OnClickAsObservable().Subscribe(_ => OnCancel());
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnCancel());
            // The text shows the amount needed, not the amount held.
            view.text_FoodCount.text = m_args.need_resource.ToString();
            

            yield break;
        }

        private void OnConfirm()
        {
            // Uses the food value the caller passed in; for example, food 30 with need_resource 50
            // opens the shop.
            if (m_args.food < m_args.need_resource)
            {
                var args = new Event16052701FoodShopAction.Args(m_args.need_resource);
                dispatcher.AddPopupAction<Event16052701FoodShopAction>(
                    args,
                    onRemovedAction: result =>
                    {
                        // Reads the user's current food again, since the shop may have changed it:
                        // 60 against 50 gives a Result, and 40 gives null.
                        RemoveSelf(engine.user.resource.food >= m_args.need_resource ? new Result() : null);

                    },
                    showLoading: true
                );
            }
            else
            {
                RemoveSelf(new Result());
            }
        }
        private void OnCancel()
        {
            RemoveSelf(null);
        }
    }
}
