/*
 * Shows the reward for the cleared event from the dictionary passed in Args: reads item_name,
 * description, quantity and image_id, fills the view with them and loads the item icon. The
 * confirm button removes the popup with a null result.
 */
using System.Collections;
using Or.DI;
using Or.UI;
using Brirezo.Core;
using Brirezo.Views;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Components;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;
using Or.Serialization;

namespace Brirezo.Views
{
    public class Event16042201ClearResultPopupAction : Action<Event16042201ClearResultPopupView>
    {
        private Args m_args;
        
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;
            view.itemName.text = (string)m_args.item["item_name"];
            view.description_text.text = (string)m_args.item["description"];
            view.quantity.number = (int)m_args.item["quantity"];

            view.itemIcon.Load(ImageHelper.GetItemIconPath((int)m_args.item["image_id"]));
            view.confirmButton.onClick.AddListener(OnClickConfirm);
            yield break;
        }

        private void OnClickConfirm(){
            RemoveSelf(null);
        }


        /// <summary>
        /// Carries the completion dictionary; every key read in OnViewLoad must be present and hold
        /// the type it is cast to.
        /// </summary>
        public class Args : Brirezo.Core.ActionArgs
        {
           public JsonDictionary item;

            public Args(JsonDictionary item)
            {
                this.item = item;
            }
        }

    }
}
