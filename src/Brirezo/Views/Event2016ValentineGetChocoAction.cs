/*
 * Shows a popup announcing a received chocolate, picking one of two fixed icons and messages by
 * the event_id in the passed object. Any id other than the one tested takes the second branch. In
 * both branches, confirm removes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Or.DI;
using UniRx;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Views;
using Brirezo.Helpers;
using Brirezo.Extensions;
namespace Brirezo.Views
{
    public class Event2016ValentineGetChocoAction : Action<Event2016ValentineGetChocoView>
    {
        private Event2016ValentineGetChocoAction.Args m_args;

        protected override IEnumerator OnViewLoad (ViewLoadEvent eventData){
            m_args = eventData.args as Event2016ValentineGetChocoAction.Args;
            // Exact match only; every other event_id falls through to the else branch.
            if ((int)m_args.obj.dictionary["event_id"] == 16012901) {
                view.icon.Load(ImageHelper.GetItemIconPath (14000102));
                view.caution.text = "感謝チョコをもらいました";
                view.confirmButton.OnClickAsObservable().Subscribe(_ => {
                    RemoveSelf();
                });
            } else {
                view.icon.Load(ImageHelper.GetItemIconPath (14000103));
                view.caution.text = "本命チョコをもらいました";
                view.confirmButton.OnClickAsObservable().Subscribe(_ => {
                    RemoveSelf();
                });
            }
            yield break;
        }

        public class Args : ActionArgs
        {
            /// <summary>
            /// Its dictionary must contain event_id.
            /// </summary>
            public readonly JsonObject obj;

            public Args (JsonObject obj){
                this.obj = obj;
            }
        }

    }
}
