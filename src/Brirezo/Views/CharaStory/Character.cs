/*
 * Fills one character button from a JSON entry and reports clicks on it. SetCharacterInfo stores
 * the entry. When has_book is 1 it shows the name, the honor code, the icon and a new or clear
 * marker; otherwise it shows a placeholder name and disables the button. In both cases it builds a
 * padded number label and subscribes the button's click to ClickCharaButtonEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using UniRx;

using Or.Serialization;

using Brirezo.Helpers;

namespace Brirezo.Views.CharaStory
{
    public class Character : MonoBehaviour
    {
        public ImageLazyLoader charaIcon;
        public Text charaName;
        public Text honorCode;
        public Text charaNumber;
        public GameObject newPrefab;
        public GameObject clearPrefab;

        public JsonDictionary charaInfo { get; private set; }

        private Action<Character> m_click_chara_button_event;
        public event Action<Character> ClickCharaButtonEvent
        {
            add
            {
                m_click_chara_button_event += value;
            }
            remove
            {
                m_click_chara_button_event -= value;
            }
        }

        /// <summary>
        /// Meant to be called once per button, since each call adds another marker instance and
        /// another click subscription.
        /// </summary>
        public void SetCharacterInfo(JsonDictionary info)
        {
            charaInfo = info;

            GameObject component;

            if ((int)charaInfo["has_book"] == 1)
            {
                // キャラクタ―エピソード開放済み
                if (!String.IsNullOrEmpty((string)charaInfo["honor_code"]))
                {
                    honorCode.text = (string)charaInfo["honor_code"];
                    honorCode.gameObject.SetActive(true);
                }

                charaName.text = (string)charaInfo["card_name"];
                this.charaIcon.Load(ImageHelper.GetCharaIconPath((int)charaInfo["card_id"]));

                component = null;
                if ((int)charaInfo["new"] == 1)
                {
                    component = Instantiate(newPrefab);
                }
                else
                {
                    component = Instantiate(clearPrefab);
                }
                component.transform.SetParent(this.transform, false);
            }
            else
            {
                // キャラクタ―エピソード未開放
                charaName.text = "？？？";
                GetComponent<Button>().interactable = false;
            }

            string str = "社員番号";
            // The EX suffix is added when honor_code is absent or nonempty; only a present but
            // null or empty honor_code leaves it off.
            if (!charaInfo.ContainsKey("honor_code") || !String.IsNullOrEmpty((string)charaInfo["honor_code"]))
            {
                str += "EX";
            }

            // card_no is padded to three digits, so 7 becomes 007 and 42 becomes 042. A value of
            // 0, a negative value or one of 100 or more is used as it is.
            if ((int)charaInfo["card_no"] >= 1 && (int)charaInfo["card_no"] < 10)
            {
                charaNumber.text = str + "00" + (string)charaInfo["card_no"];
            }
            else if ((int)charaInfo["card_no"] >= 10 && (int)charaInfo["card_no"] < 100)
            {
                charaNumber.text = str + "0" + (string)charaInfo["card_no"];
            }
            else
            {
                charaNumber.text = str + (string)charaInfo["card_no"];
            }

            // Invoke needs a handler; Boxes attaches one before calling SetCharacterInfo.
            this.gameObject.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => {
                m_click_chara_button_event.Invoke(this);
            });
        }
    }
}
