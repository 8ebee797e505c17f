/*
 * Shows one equipment item with an optional level label and lock icon, and reports clicks through
 * SelectEvent with the part number given to setEquipmentPart. Initialize binds the item's JSON and
 * loads its icon. Clear hides the label and the lock, makes the image transparent and drops the
 * JSON. Interactivity set through setButtonInteractable before Start is kept; otherwise Start
 * makes the button interactable.
 */
using System;
using Brirezo.Components;
using Brirezo.Helpers;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components
{
    public class EquipBoxIcon : ListBoxIcon
    {
        public Text equipmentLevel;
        public GameObject lockIcon;
        public GameObject selectedGrow;
        private int equipmentPart;
        /// <summary>
        /// Set once setButtonInteractable runs, so that Start does not overwrite an explicit
        /// choice.
        /// </summary>
        private bool isInteractableSet;
        public GameObject[] OptionalPanelList;
        public enum OptionalPanelListParams
        {
            DISABLE_PARTS = 0,
        };


        /// <summary>
        /// 装備の部位を設定する
        /// </summary>
        public void setEquipmentPart(int _part)
        {
            this.equipmentPart = _part;
        }

        /// <summary>
        /// ボタンのインタラクティブ性を設定する
        /// </summary>
        /// <param name="_isInterractable">TRUE:ボタンが有効。FALSE：ボタンが無効</param>
        public void setButtonInteractable(bool _isInterractable)
        {
            this.isInteractableSet = true;
            this.button.interactable = _isInterractable;
        }

        public void PanelEnable(bool _isActive, OptionalPanelListParams _param)
        {
            // A missing array, or an index beyond its end, is ignored.
            if (OptionalPanelList != null && OptionalPanelList.Length > (int)_param)
            {
                this.OptionalPanelList[(int)_param].SetActive(_isActive);
            }
        }

        private void Start()
        {
            if (null == image)
            {
                this.image = GetComponent<Image>();
            }
            if (!this.isInteractableSet)
            {
                this.button.interactable = true;
            }
        }

        public void setOnClickListener(bool _isInterractable)
        {
            // Each call adds another listener, so calling this twice makes one click raise
            // SelectEvent twice.
            this.button.onClick.AddListener(OnClick);
            this.setButtonInteractable(_isInterractable);
        }

        public JsonDictionary equipmentInfo { get; private set; }

        public void Initialize(int equipmentIconId, JsonDictionary equipmentInfo)
        {
            this.equipmentInfo = equipmentInfo;
            GetComponent<ImageLazyLoader>().Load(ImageHelper.GetEquipmentIconPath(equipmentIconId));
            // The label is only turned on here, for a level above 0, and Clear turns it off, so a
            // reused icon must be cleared first to hide an old level.
            if (equipmentLevel != null && equipmentInfo.ContainsKey("equipment_level") && (int)equipmentInfo["equipment_level"] > 0)
            {
                equipmentLevel.gameObject.SetActive(true);
                equipmentLevel.text = "Lv" + (string)equipmentInfo["equipment_level"];
            }

            if (lockIcon != null)
            {
                // The lock shows only when locked equals 1; a missing key or any other value hides
                // it.
                if (equipmentInfo.ContainsKey("locked"))
                {
                    if ((int)equipmentInfo["locked"] == 1)
                    {
                        lockIcon.SetActive(true);
                    }
                    else
                    {
                        lockIcon.SetActive(false);
                    }
                }
                else
                {
                    lockIcon.SetActive(false);
                }
            }
        }

        public void Clear()
        {
            if (equipmentLevel != null)
            {
                equipmentLevel.gameObject.SetActive(false);
            }
            if (lockIcon != null)
            {
                lockIcon.SetActive(false);
            }
            // Alpha 0 hides the image while its GameObject stays active.
            image.color = new Color(1, 1, 1, 0f);
            equipmentInfo = null;
        }

        private Action<int> onSelect = (int _) => { };
        public event Action<int> SelectEvent
        {
            add
            {
                onSelect += value;
            }
            remove
            {
                onSelect -= value;
            }
        }

        private void OnClick()
        {
            OnSelect();
        }

        private void OnSelect()
        {
            // The field starts as an empty handler, so it is never null here. equipmentPart stays
            // 0 until setEquipmentPart is called.
            if (onSelect != null)
            {
                onSelect(equipmentPart);
            }
        }
    }
}
