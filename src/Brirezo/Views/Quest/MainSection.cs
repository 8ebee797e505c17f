/*
 * Shows one main-quest part button. Initialize loads the part's image by part id and picks the
 * status icon; unless the part is coming soon, it also subscribes the button so that a click
 * raises ClickMainPartEvent with the part id.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;

namespace Brirezo.Views.Quest
{
    /// <summary>
    /// メインクエストの部
    /// </summary>
    public class MainSection : MonoBehaviour
    {
        public int partId { get; private set; }
        public Image target;
        public Image statusIcon;
        public Button button;
        public Sprite newSprite;
        public Sprite clearSprite;

        public event Action<int> ClickMainPartEvent;

        /// <summary>
        /// 表示用の読み込み
        /// </summary>
        public void Initialize(int partId, int status, bool isCommingSoon = false)
        {
            this.partId = partId;

            // A coming-soon part gets a hidden icon, a disabled button and no click subscription.
            if (isCommingSoon)
            {
                target.GetComponent<Brirezo.Helpers.ImageLazyLoader>().Load(ImageHelper.GetMainQuestPartImagesPath(partId, isCommingSoon));
                statusIcon.gameObject.SetActive(false);
                button.interactable = false;
            }
            else
            {
                target.GetComponent<Brirezo.Helpers.ImageLazyLoader>().Load(ImageHelper.GetMainQuestPartImagesPath(partId, isCommingSoon));
                // Any status other than 1, not only 0, falls through to the clear sprite.
                if (status == 1) // status1 == new, status0 == cleared。
                {
                    statusIcon.sprite = newSprite;
                }
                else
                {
                    statusIcon.sprite = clearSprite;
                }

                // イベント登録
                button.OnClickAsObservable().Subscribe(_ =>
                {
                    // Reads the partId property at click time, not the argument captured when the
                    // button was set up.
                    ClickMainPartEvent(this.partId);
                });
            }
        }
    }
}
