/*
 * Shows one rare item or recipe icon in QuestView and reports clicks on it. SetItemInfo stores the
 * data and loads the icon. SetListener subscribes the GameObject's Button so that a click raises
 * ClickRareItemEvent with the stored info and the cell number, and setIsMaxDrop dims the icon once
 * its drop limit is reached.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Helpers;
using UniRx;

namespace Brirezo.Views.Quest
{
    /// <summary>
    /// QuestViewにあるレアアイテム情報
    /// </summary>
    public class RareItem : MonoBehaviour
    {
        public int number;  // アイテム，レシピのセル
        public JsonDictionary itemInfo { get; private set; }
        public GameObject selectImg;
        public ImageLazyLoader target;
        public GameObject getItem_text;
        public event Action<JsonDictionary, int> ClickRareItemEvent;

        public void SetListener ()
        {
            // クリックされた時にアイテム情報を通知するようにイベント登録.
            this.gameObject.GetComponent<Button>().OnClickAsObservable().Subscribe(_ =>
            {
                // itemInfo is read at click time, so SetItemInfo may be called before or after
                // SetListener.
                ClickRareItemEvent(itemInfo, number);
            });
        }

        // アイテム情報をセットしてアイコンを表示
        public void SetItemInfo(JsonDictionary info)
        {
            this.itemInfo = info;
            target.Load(GetRareItemPath(info));
        }

        // アイテムかレシピかによって出すアイコンを決定
        private string GetRareItemPath(JsonDictionary info)
        {
            // The item_id key is checked first; a dictionary with neither key yields a null path,
            // which is passed to Load.
            if (info.ContainsKey("item_id"))
                return ImageHelper.GetItemIconPath((int)info["item_image_id"]);
            else if (info.ContainsKey("recipe_id"))
                return ImageHelper.GetRecipeIconPath((int)info["recipe_image_id"]);
            else
                return null;
        }


        // 上限までドロップ済みならアイコンを暗くする
        public void setIsMaxDrop(bool _isMaxDropped)
        {
            if (_isMaxDropped)
            {
                var targetSprite = target.gameObject.GetComponent<Image>();
                targetSprite.color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
                getItem_text.SetActive(true);
            }
            else
            {
                // This branch only hides the label; any grey tint set earlier is left in place.
                getItem_text.SetActive(false);
            }
        }
    }
}
