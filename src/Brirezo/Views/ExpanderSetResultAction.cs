/*
 * Shows the equipment returned by the attach RPC with its card slots, plays an optional stamp
 * animation, and closes on either button. OnViewLoad hides the UI root, fills the equipment view
 * and slot icons from resultInfo, and then shows it again. OnViewAdd starts the animation only
 * when the player already has a current movie, and wires both buttons to the same close handler.
 * Closing broadcasts OnRemoveExpanderSetResult before the action removes itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Types;
using DI = Or.DI;

namespace Brirezo.Views
{
    public class ExpanderSetResultAction : Action<ExpanderSetResultView>
    {
        // 引数
        public class Args : ActionArgs
        {
            // 判定結果
            public readonly JsonDictionary resultInfo = null;

            // コンストラクタ
            public Args(JsonDictionary resultInfo)
            {
                this.resultInfo = resultInfo;
            }
        }

        // 引数
        private Args m_args = null;

        // コンストラクタ
        public ExpanderSetResultAction()
        {
        }

        // ビュー読み込み時
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            view.UI.SetActive(false);
            // 引数の取り出し
            m_args = eventData.args as Args;

            view.equipment.SetItem(m_args.resultInfo);
            SetExpanderIcons();

            view.UI.SetActive(true);

            yield break;
        }

        // 拡張カードのアイコン設定
        private void SetExpanderIcons()
        {
            // Here the filled-slot count is the length of the returned expanders collection, not a
            // used_slot_count field. For example, slot_count 3 with one returned card shows that
            // card and two empty slots, and hides any slot widgets from index 3 on.
            var userSlotCount = m_args.resultInfo["expanders"].collection.Count;
            for (var i = 0; i < view.expanders.Length; i++)
            {
                if ((int) m_args.resultInfo["slot_count"] - 1 >= i)
                {
                    view.expanders[i].gameObject.SetActive(true);
                    if (userSlotCount > i)
                    {
                        view.expanders[i].SetItem((int) m_args.resultInfo["expanders"][i]["icon_id"], (bool) m_args.resultInfo["expanders"][i]["is_extended"], false);
                    }
                    else
                    {
                        view.expanders[i].SetItem(0, false, false);
                    }
                }
                else
                {
                    view.expanders[i].gameObject.SetActive(false);
                }
            }
        }

        // ビュー登録時
        void OnViewAdd()
        {
            // [リザルトアニメーション開始]
            if (view.player.currentMovie != null)
            {
                StartCoroutine(PlayEquipmentMakeResultAnimation());
            }

            // 閉じる ボタンが押された
            view.closeButton.onClick.AddListener(() => OnClickCloseButton());

            // OK ボタンが押された
            view.confirmButton.onClick.AddListener(() => OnClickCloseButton());
        }

        // 装備袋連金のリザルトアニメーションの再生処理
        private IEnumerator PlayEquipmentMakeResultAnimation()
        {
            yield return new WaitForSeconds(0.2f);

            // Polling starts after a 0.2 second wait and runs once per frame. The stamp sound is
            // requested on each polled frame from 24 to 25, and the loop stops the movie once
            // currentFrame reaches or passes totalFrames.
            var flg = false;
            while (!flg)
            {
                // SEを再生
                if (view.player.currentMovie.currentFrame >= 24 && view.player.currentMovie.currentFrame <= 25)
                {
                    DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.STAMP, true);
                }
                // ストップ処理
                if (view.player.currentMovie.currentFrame >= view.player.currentMovie.totalFrames)
                {
                    view.player.currentMovie.Stop();
                    flg = true;
                }
                yield return null;
            }
        }

        // × ボタンが押された
        private void OnClickCloseButton()
        {
            // Both the close and OK buttons end here, so listeners for OnRemoveExpanderSetResult
            // hear about either one.
            dispatcher.BroadcastEvent("OnRemoveExpanderSetResult");
            RemoveSelf();
        }
    }
}
