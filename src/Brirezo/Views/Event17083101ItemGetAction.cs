/*
 * Shows one reward in a popup. Args carries the server result, an optional card name and a
 * birthday flag. OnViewLoad picks the item dictionary out of that result and fills in the icon,
 * name, type and count. A result with a magic field replaces that display with the stone icon, a
 * fixed name and the magic count. The confirm button removes the popup.
 */
using System.Collections;
using UniRx;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Types;
using Brirezo.Components;
using Brirezo.Components.UI;
using Or.Serialization;
using Or.DI;
using UnityEngine;
using UnityEngine.UI;


namespace Brirezo.Views
{
    public class Event17083101ItemGetAction : Action<Event17083101ItemGetView>
    {
        public class Args : ActionArgs
        {
            public readonly JsonDictionary item;
            public readonly string cardName;
            public readonly bool isBirthDay;

            /// <summary>
            /// Passing string.Empty for cardName skips the title text; isBirthDay controls whether
            /// the title object is shown.
            /// </summary>
            public Args(JsonDictionary item, string cardName, bool isBirthDay = false)
            {
                this.item = item;
                this.cardName = cardName;
                this.isBirthDay = isBirthDay;
            }
        }

        private Args m_args;
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;
            // With no args or no result, only the name and count are blanked; the title and icons
            // are left unchanged.
            if(m_args == null || m_args.item == null)
            {
                view.itemCount.text = string.Empty;
                view.itemName.text = string.Empty;
            }
            else
            {
                view.title.SetActive(m_args.isBirthDay);

                // Compared with string.Empty, so the birthday caller, which passes string.Empty,
                // leaves titleText unchanged.
                if(m_args.cardName != string.Empty)
                {
                    view.titleText.text = m_args.cardName + "からアイテムをもらいました";
                }

                JsonDictionary item = null;
                // Checks run in order, and later matches overwrite earlier ones. A result holding
                // both item and resource uses resource, and a top-level item_id wins over a nested
                // item.
                if (m_args.item.ContainsKey("item"))
                {
                    item = (JsonDictionary)m_args.item["item"];
                }
                if (m_args.item.ContainsKey("item_id"))
                {
                    item = m_args.item;
                }
                if (m_args.item.ContainsKey("resource"))
                {
                    item = (JsonDictionary)m_args.item["resource"];
                }

                if (item != null && item.ContainsKey("item_id"))
                {
                    view.icon.gameObject.SetActive(true);
                    view.StoneIcon.gameObject.SetActive(false);
                    view.itemName.text = (string)item["item_name"];
                    // usable_type 0 hides the type badge; any other value selects the matching
                    // key, for example 2 selects "2".
                    if ((int)item["usable_type"] != 0)
                    {
                        view.itemType.selectedKey = item["usable_type"].ToString();
                    }
                    else
                    {
                        view.itemType.gameObject.SetActive(false);
                    }

                    view.icon.Load(ImageHelper.GetItemIconPath((int)item["image_id"]));

                    // A missing or non-positive quantity still displays one piece.
                    if (item.ContainsKey("quantity") && (int)item["quantity"] > 0)
                    {
                        view.itemCount.text = item["quantity"].ToString() + "個";
                    }
                    else
                    {
                        view.itemCount.text = "1個";
                    }
                }

                // Runs after the item block, so when a dictionary holds both item_id and magic,
                // the stone display and the magic count win.
                if (item != null && item.ContainsKey("magic"))
                {
                    view.icon.gameObject.SetActive(false);
                    view.StoneIcon.gameObject.SetActive(true);
                    view.itemName.text = "シャインストーン";
                    view.itemType.gameObject.SetActive(false);
                    view.itemCount.text = item["magic"].ToString() + "個";
                }
            }
            view.button.OnClickAsObservable().Subscribe(_ => OnClickConfirmButton());
            yield break;
        }

        private void OnClickConfirmButton()
        {
            RemoveSelf();
        }
    }

    public class Event17083101ItemGetView : Brirezo.Core.View
    {
        public PopupHeader header;      // ヘッダー
        public ImageLazyLoader icon;    // アイテム画像
        public UnityEngine.UI.Image StoneIcon;         // 石の画像
        public ImageSelector itemType;  // アイテム種別
        public Text itemName;           // アイテム名
        public Text itemCount;          // アイテム個数
        public Text titleText;          // タイトルテキスト
        public GameObject title;        // タイトル
        public Button button;           // ボタン
    }
}
