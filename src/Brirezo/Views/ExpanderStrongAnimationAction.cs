/*
 * Plays the movie for the rune attachment result and then opens ExpanderStrongResultAction.
 * OnViewLoad stores the Args and waits on SetEffectType, which picks "sp_success" when resultInfo
 * is non-null and has diff_params, and "sp_error" otherwise. OnViewAdd then starts a per-frame
 * coroutine that attaches that movie, times sounds to its frames, and stops it at the last frame.
 * The before icon ID and resultInfo are passed through unchanged to the result popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniLinq;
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
    public class ExpanderStrongAnimationAction : Action<ExpanderStrongAnimationView>
    {
        // 引数
        public class Args : ActionArgs
        {
            // 選択した拡張
            public readonly int beforeIconId;

            // 判定結果
            public readonly JsonDictionary resultInfo = null;

            // コンストラクタ
            public Args(int beforeIconId, JsonDictionary resultInfo)
            {
                // In ExpanderStrongConfirmAction this value is the selected expander's icon_id,
                // read from the selection rather than from the RPC reply.
                this.beforeIconId = beforeIconId;
                this.resultInfo = resultInfo;
            }
        }

        // 引数
        private Args m_args = null;

        // 結果表示アニメーション
        private string m_effectType;

        // コンストラクタ
        public ExpanderStrongAnimationAction()
        {
        }

        // ビュー読み込み時
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // 引数の取り出し
            m_args = eventData.args as Args;

            // m_effectType is set here during loading and read by OnStartAnimation, both to pick
            // the movie and to pick the frame-114 sound.
            yield return StartCoroutine(SetEffectType());
        }

        // 演出の種類を決める
        private IEnumerator SetEffectType()
        {
            // 成功
            if (m_args.resultInfo != null && m_args.resultInfo.ContainsKey("diff_params"))
            {
                m_effectType = "sp_success";
            }
            else
            {
                // Reached when resultInfo is null or has no diff_params.
                m_effectType = "sp_error";
            }
            yield break;
        }

        // ビュー登録時
        void OnViewAdd()
        {
            StartCoroutine(OnStartAnimation());
        }

        // アニメーション開始
        private IEnumerator OnStartAnimation()
        {
            // [再生]
            view.charaPlayer.AttachMovie(m_effectType, null).GotoAndPlay(1);

            // With frame set to 15, the card sound plays at frames 15, 30, 45, 60, 75 and 90.
            var frame = 15;
            var flg = false;
            while (!flg)
            {
                if (view.charaPlayer.currentMovie.currentFrame == frame ||
                    view.charaPlayer.currentMovie.currentFrame == frame * 2 ||
                    view.charaPlayer.currentMovie.currentFrame == frame * 3 ||
                    view.charaPlayer.currentMovie.currentFrame == frame * 4 ||
                    view.charaPlayer.currentMovie.currentFrame == frame * 5 ||
                    view.charaPlayer.currentMovie.currentFrame == frame * 6)
                {
                    DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.EXPANDER_STRONG, true);
                }
                // ファンファーレ～モーダル表示までの間に演出SE
                if (view.charaPlayer.currentMovie.currentFrame == 114 && m_effectType == "sp_success")
                {
                    // At frame 114 only one of the two result sounds plays, matching m_effectType.
                    DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.PRODUCT_SUCCESS, true);
                }
                if (view.charaPlayer.currentMovie.currentFrame == 114 && m_effectType == "sp_error")
                {
                    DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.PRODUCT_FAILED, true);
                }
                // ストップ処理
                if (view.charaPlayer.currentMovie.currentFrame == view.charaPlayer.currentMovie.totalFrames)
                {
                    // The loop ends only when currentFrame equals totalFrames exactly, which leads
                    // to OnCompleteAnimation.
                    view.charaPlayer.currentMovie.Stop();
                    flg = true;
                }
                yield return null;
            }

            // アニメーション終了
            OnCompleteAnimation();
        }

        // アニメーション終了
        private void OnCompleteAnimation()
        {
            // 結果アクション
            var args = new ExpanderStrongResultAction.Args(m_args.beforeIconId, m_args.resultInfo);
            // beforeIconId and resultInfo go to the result popup as received, and it is queued
            // before this action removes itself.
            dispatcher.AddPopupAction<ExpanderStrongResultAction>(args);
            RemoveSelf();
        }
        
    }
}
