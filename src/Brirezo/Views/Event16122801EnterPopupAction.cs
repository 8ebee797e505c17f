/*
 * Confirmation popup for an entry that costs food. On load it wires the confirm, cancel and close
 * buttons and shows need_resource. Confirming with enough food closes it with a Result. With too
 * little food it opens the food shop popup with the needed amount, and it closes with a Result in
 * the callback passed to AddPopupAction. Cancel and close remove it without a Result.
 */
using System.Collections;
using UniRx;

using Brirezo.Components;
using Brirezo.Core;

namespace Brirezo.Views
{
    public class Event16122801EnterPopupAction : Action<Event16122801EnterPopupView>
    { 
        public new class Args : ActionArgs
        {
            public readonly int need_resource;
	    	public readonly int food;

            /// <summary>
            /// food comes first and need_resource second, the reverse of the field order.
            /// </summary>
            public Args(int food , int need_resource)
			{
                this.food = food;
                this.need_resource = need_resource;
            }
        }

        public new class Result : ActionResult
        {
            public Result()
            {
            }
        }

        Args m_args;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;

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

            view.text_FoodCount.text = m_args.need_resource.ToString();

            yield break;
        }

        void OnConfirm()
        {
            // For example, food 3 with need 5 opens the shop, while food 5 or more closes at once.
            if (m_args.food < m_args.need_resource)
            {
                Event16122801FoodShopAction.Args args = new Event16122801FoodShopAction.Args(m_args.need_resource);

                dispatcher.AddPopupAction<Event16122801FoodShopAction>(
                    args,
                    null,
                    (r) => {                       
                        RemoveSelf(new Event16122801EnterPopupAction.Result());
                    }
                    );
            }
            else
            {
                RemoveSelf(new Event16122801EnterPopupAction.Result());
            }
        }

        void OnCancel()
        {
            RemoveSelf();
        }
    }
}
