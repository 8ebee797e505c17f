/*
 * Shows the result of a shop purchase. When a buy dictionary is given, its name, quantity and
 * image win over the requested item. Without one, the requested item and quantity are shown. The
 * category comes from the requested item either way, and both buttons only close the popup.
 */
using UnityEngine.UI;
using Brirezo.Components.UI;
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Or.Serialization;

namespace Brirezo.Views
{
    public class ShopOrderResultAction : Action<ShopOrderResultView>
    {
        Args _args;

        public class Args : ActionArgs
        {
            public JsonDictionary item;
            public int quantity;
            public JsonDictionary buy;
            public Args(JsonDictionary item, int quantity, JsonDictionary buy) { this.item = item; this.quantity = quantity; this.buy = buy; }
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            _args = eventData.args as Args;
            var itemDict = _args.item;
            var buyDict = _args.buy;
            if (buyDict != null)
            {
                if (buyDict.ContainsKey("item_name"))
                {
                    view.itemName.text = (string)(buyDict["item_name"]);
                }
                // Checked after item_name, so when both keys exist the equipment name is shown.
                if (buyDict.ContainsKey("equipment_name"))
                {
                    view.itemName.text = (string)(buyDict["equipment_name"]);
                }
                // With a buy dictionary, quantity and image_id must be present in it; there is no
                // fallback to the item's values.
                view.quantity.number = (int)buyDict["quantity"];
                view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)buyDict["image_id"]));
            }
            else 
            { 
                view.itemName.text = (string)itemDict["name"];
                view.quantity.number = (int)_args.quantity;
                view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)itemDict["image_id"]));
            }

            view.category.selectedKey = (string)_args.item["type"];
            view.cancelButton.onClick.AddListener(() => RemoveSelf());
            view.confirmButton.onClick.AddListener(() => RemoveSelf());
            yield break;
        }

        void OnViewAdd()
        {
            
        }

        void OnViewRemove()
        {
            
        }
    }
}
