/*
 * Shows a popup confirming one obtained event reward, described by a JSON dictionary. The keys
 * decide what is shown: item_name shows an item with type and count, recipe_name shows a recipe
 * without a count, and magic swaps the loaded icon for the fixed stone image with its count. The
 * three blocks run in turn, so when several keys are present the last matching one sets the name
 * and icon. With no args or no item, the name and count texts are cleared. The single button
 * closes the popup.
 */
using MiniJSON;
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Or.Serialization;
using UniRx;

namespace Brirezo.Views
{
    public class EventItemGetPopupAction : Action<EventItemGetPopupView>
    {
        private Args m_args = null;

        public class Args : ActionArgs
        {
            public readonly JsonDictionary item;

            public Args(JsonDictionary item)
            {
                this.item = item;
            }
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;

            // Args are cast with as, so args of another type also land in this branch.
            if (m_args == null || m_args.item == null)
            {
                view.itemCount.text = string.Empty;
                view.itemName.text  = string.Empty;
            }
            else
            {
                if (m_args.item.ContainsKey("item_name"))
                {
                    /** @note シャインストーンのアイコンが表示されないので、 別途、アイコン管理項目を追加した *>*/
                    view.icon.gameObject.SetActive(true);
                    view.StoneIcon.gameObject.SetActive(false);
                    view.itemName.text = (string) m_args.item["item_name"];
                    // usable_type 0 hides the type image. Any other value picks the image by its
                    // string form: 2 selects key "2".
                    if ((int)m_args.item["usable_type"] != 0)
                    {
                        view.itemType.selectedKey = m_args.item["usable_type"].ToString();
                    }
                    else
                    {
                        view.itemType.gameObject.SetActive(false);
                    }
                    view.icon.Load(ImageHelper.GetItemIconPath((int) m_args.item["image_id"]));
                    // A missing or non-positive quantity falls back to a count of 1, so quantity 0
                    // is shown as 1.
                    if (m_args.item.ContainsKey("quantity") &&  (int) m_args.item["quantity"] > 0)
                    {
                        view.itemCount.text = m_args.item["quantity"] + "個";
                    }
                    else
                    {
                        view.itemCount.text = "1個";
                    }
                    
                }

                if (m_args.item.ContainsKey("recipe_name"))
                {
                    /** @note シャインストーンのアイコンが表示されないので、 別途、アイコン管理項目を追加した *>*/
                    view.icon.gameObject.SetActive(true);
                    view.StoneIcon.gameObject.SetActive(false);
                    view.itemName.text = (string) m_args.item["recipe_name"];
                    view.itemType.gameObject.SetActive(false);
                    view.icon.Load(ImageHelper.GetRecipeIconPath((int) m_args.item["image_id"]));
                    view.itemCount.gameObject.SetActive(false);
                }
                
                // Checked last, so it overrides the name and icon set by the blocks above.
                if (m_args.item.ContainsKey("magic"))
                {
                    /** @note シャインストーンのアイコンが表示されないので、 別途、アイコン管理項目を追加した *>*/
                    view.icon.gameObject.SetActive(false);
                    view.StoneIcon.gameObject.SetActive(true);
                    view.itemName.text = "シャインストーン";
                    view.itemType.gameObject.SetActive(false);
                    view.itemCount.text = m_args.item["magic"] + "個";
                }
            }

            // Subscribed on every path, including the empty one, so the popup can be closed even
            // when it shows nothing.
            view.button.OnClickAsObservable().Subscribe(_ =>
            {
                OnClickConfirmButton();
            });

            yield break;
        }

        private void OnClickConfirmButton()
        {
            RemoveSelf();
        }
    }
}
