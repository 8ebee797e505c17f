/*
 * Shows the popup that follows a cache clear. Its confirm button deletes the user settings,
 * disables itself and closes the popup.
 */
namespace Brirezo.Views
{
    using System.Collections;
    using Brirezo.Core;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>キャッシュクリア確定ポップアップ</summary>
    public class CacheClearConfirmPopupAction : Action<CacheClearConfirmPopupView>
    {
        /// <summary>初期化</summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
            view.confirmButton.OnClickAsObservable().Subscribe(_ => OnConfirm());
            yield break;
        }

        /// <summary>OKタップ</summary>
        private void OnConfirm() {
            // Settings are deleted before the popup closes. The button is then disabled so a
            // second tap during removal does nothing.
            engine.userSettings.DeleteSettings();
            ButtonEnable(false);
            RemoveSelf(null);
        }

        /// <summary>ボタン有効設定</summary>
        private void ButtonEnable(bool isEnable) {
            view.confirmButton.interactable = isEnable;
        }
    }
}
