/*
 * Confirm popup for presenting one card, showing the card's icon and name from Args. Back and
 * close remove the popup. The confirm button instead calls MoveAction to go to
 * Event2015XmasAnimationAction, handing it the same card.
 */
using System.Collections;
using Or.Serialization;
using UniRx;

namespace Brirezo.Views
{
    public class Event2015XmasGirlPresentConfirmAction : Brirezo.Core.Action<Event2015XmasGirlPresentConfirmView>
    {
        public class Args : Brirezo.Core.ActionArgs
        {
            public readonly JsonDictionary card;

            public Args(JsonDictionary card)
            {
                this.card = card;
            }
        }

        Args m_args;

        public Event2015XmasGirlPresentConfirmAction()
        {
        }

        protected override IEnumerator OnViewLoad (Brirezo.Core.ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;
            // The same card dictionary drives both the icon and the name below.
            view.cardIcon.Initialize (m_args.card, false);
            view.header.backButton
                .OnClickAsObservable ()
                .Subscribe(_ => RemoveSelf());
            view.header.closeButton
                .OnClickAsObservable ()
                .Subscribe(_ => RemoveSelf());
            view.charaName.text = (string)m_args.card ["card_name"];
            view.button
                .OnClickAsObservable ()
                .Subscribe (_ => {
                    // The card dictionary is handed on unchanged as the animation's Args.
                    dispatcher.MoveAction<Event2015XmasAnimationAction>(new Event2015XmasAnimationAction.Args(m_args.card));
                });
            yield break;
        }
    }
}
