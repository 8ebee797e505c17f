/*
 * Asks the user whether to clear the cache. Cancel disables both buttons and closes the popup.
 * Confirm disables both buttons, clears Unity's asset bundle cache with Caching.CleanCache, and
 * then runs a timed sequence that opens CacheClearConfirmPopupAction and removes this popup.
 */
namespace Brirezo.Views
{
    using System.Collections;
    using Brirezo.Core;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>キャッシュクリアポップアップ</summary>
    public class CacheClearPopupAction : Action<CacheClearPopupView>
    {
        /// <summary>初期化</summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
            view.cancelButton.OnClickAsObservable().Subscribe(_ => OnClose());
            view.confirmButton.OnClickAsObservable().Subscribe(_ => OnConfirm());
            yield break;
        }

        /// <summary>閉じるタップ</summary>
        private void OnClose() {
            ButtonEnable(false);
            RemoveSelf(null);
        }

        /// <summary>OKタップ</summary>
        private void OnConfirm() {
            Debug.Log(" + CleanCache + ");
            // Disabling both buttons before the clear stops repeat taps while Waiting runs.
            ButtonEnable(false);
            Caching.CleanCache();
            StartCoroutine(Waiting());
        }

        /// <summary>終了通知</summary>
        private IEnumerator Waiting() {
            yield return new WaitForSeconds(0.5f);
            dispatcher.AddPopupAction <CacheClearConfirmPopupAction>();
            yield return new WaitForSeconds(0.5f);
            RemoveSelf(null);
            yield return null;
        }

        /// <summary>ボタン有効設定</summary>
        private void ButtonEnable(bool isEnable) {
            view.confirmButton.interactable = isEnable;
            view.cancelButton.interactable = isEnable;
        }
    }
}
