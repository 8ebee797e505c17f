/*
 * Shows one prize in the battle result: a built-in sprite for food and resource prizes or a lazily
 * loaded image for other prizes, plus a quantity label, a new marker and a selection highlight.
 * Initialize calls Activate, fills the visuals from the Prize and then forwards button clicks to
 * ClickIconEvent with the icon itself. A listener can therefore tell which icon was pressed and
 * call Select, Unselect or Deactivate on it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Helpers;
using Brirezo.Models;

namespace Brirezo.Components.BattleResult
{
    public class PrizeIcon : MonoBehaviour
    {
        public Button buttonUI;
        public Image imageUI;
        public Text quantityUI;
        public Image selectImageUI;
        public Image newImageUI;
        public Sprite magicIcon;
        public Sprite moneyIcon;
        public Sprite foodIcon;
        public Sprite woodIcon;
        public Sprite stoneIcon;
        public Sprite ironIcon;

        Prize m_model;

        // クリックイベント
        public event Action<PrizeIcon> ClickIconEvent;

        /// <summary>
        /// Read-only access to the Prize last passed to Initialize; null until then.
        /// </summary>
        public Prize model { get { return m_model; } }

        public void Initialize(Prize model)
        {
            Activate();

            m_model = model;
            // Prizes keyed food or resource use a sprite set on this component, chosen by
            // resourceKey; any other key loads its image from imageUri through the ImageLazyLoader
            // on imageUI.
            if (model.key == "food" || model.key == "resource")
                SetResourceIcon(model);
            else
                imageUI.GetComponent<ImageLazyLoader>().Load(model.imageUri);

            // 所持数
            if (model.quantity > 1)
                quantityUI.text = string.Format("×{0}", model.quantity);
            else
                quantityUI.gameObject.SetActive(false);

            // The new marker is only switched on here and never off, so only Deactivate hides it
            // again.
            if (model.isNew)
                newImageUI.enabled = true;

            // クリックしたら送る
            buttonUI.OnClickAsObservable().Subscribe(_ =>
            {
                ClickIconEvent(this);
            });
        }

        /// <summary>
        /// Re-enables the button and the quantity label but leaves the highlight and new marker as
        /// they are.
        /// </summary>
        public void Activate()
        {
            buttonUI.interactable = true;
            quantityUI.enabled = true;
        }

        // システム的に縛りがある場合に使用
        public void Deactivate()
        {
            buttonUI.interactable = false;
            quantityUI.enabled = false;
            selectImageUI.enabled = false;
            newImageUI.enabled = false;
        }

        public void SetResourceIcon(Prize model) {
            // Cleared first so that a resourceKey outside the six cases leaves the image empty
            // instead of keeping an earlier sprite.
            imageUI.sprite = null;
            switch (model.resourceKey) {
                case "magic":
                  imageUI.sprite = magicIcon;
                  break;
                case "money":
                  imageUI.sprite = moneyIcon;
                  break;
                case "food":
                  imageUI.sprite = foodIcon;
                  break;
                case "wood":
                  imageUI.sprite = woodIcon;
                  break;
                case "stone":
                  imageUI.sprite = stoneIcon;
                  break;
                case "iron":
                  imageUI.sprite = ironIcon;
                  break;
            }
        }

        public void Select()
        {
            selectImageUI.enabled = true;
        }

        public void Unselect()
        {
            selectImageUI.enabled = false;
        }
    }
}
