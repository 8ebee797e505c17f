/*
 * Shows a popup for a received item built from the args passed at view load: the icon from
 * image_id, the item name and quantity, and the category fixed to "1". Confirm, header back and
 * header close each simply remove this action.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Or.DI;
using Or.Serialization;
using UniRx;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Views;
using Brirezo.Helpers;
using Brirezo.Extensions;
namespace Brirezo.Views
{
    public class Event2016ValentineFirstGetCacaoAction : Action<Event2016ValentineFirstGetCacaoView>
    {
        private Event2016ValentineFirstGetCacaoAction.Args m_args;

        protected override IEnumerator OnViewLoad (ViewLoadEvent eventData){
            // The args must be this type's Args. Any other type yields null from `as`, and the
            // next line then fails.
            m_args = eventData.args as Event2016ValentineFirstGetCacaoAction.Args;
            view.icon.Load(ImageHelper.GetItemIconPath((int)m_args.item["image_id"]));
            view.category.selectedKey = "1";
            view.itemName.text = (string)m_args.item["item_name"];
            view.quentity.text = m_args.item["quantity"].ToString();
            view.confirmButton.OnClickAsObservable().Subscribe(_ => {
                RemoveSelf();
            });
            view.header.backButton.OnClickAsObservable().Subscribe(_ => {
                RemoveSelf();
            });
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => {
                RemoveSelf();
            });
            yield break;
        }

        void OnViewAdd()
        {
        }

        public class Args : ActionArgs
        {
            /// <summary>
            /// Read for image_id, item_name and quantity.
            /// </summary>
            public JsonDictionary item;

            public Args (JsonDictionary item){
                this.item = item;
            }
        }

    }
}
