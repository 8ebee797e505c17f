/*
 * Shows an equipment icon taken from a result dictionary, plays the "dungeon_expander_set" movie
 * with sound, and then replaces itself with the result popup. OnViewLoad stores the Args and loads
 * the icon from resultInfo's icon_id. OnViewAdd starts the playback coroutine, which polls the
 * movie once per frame until it reaches its last frame and then calls OnCompleteAnimation. The
 * same resultInfo is handed on unchanged to ExpanderSetResultAction.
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
    public class ExpanderSetAnimationAction : Action<ExpanderSetAnimationView>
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
        public ExpanderSetAnimationAction()
        {
        }

        // ビュー読み込み時
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // 引数の取り出し
            m_args = eventData.args as Args;

            // アイコン画像
            view.img.Load(ImageHelper.GetEquipmentIconPath((int) m_args.resultInfo["icon_id"]));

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
            view.charaPlayer.AttachMovie("dungeon_expander_set", null).GotoAndPlay(1);

            // [音再生]
            DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.SYNTHESIS_SPARK, true);

            // The loop yields once per frame, so each frame number is checked about once. Frame 28
            // triggers the second sound, and the frame equal to totalFrames stops the movie and
            // ends the loop.
            var flg = false;
            while (!flg)
            {
                //SEを再生
                if (view.charaPlayer.currentMovie.currentFrame == 28)
                {
                    DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLASSUP_1, true);
                }
                
                // ストップ処理
                if (view.charaPlayer.currentMovie.currentFrame == view.charaPlayer.currentMovie.totalFrames)
                {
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
            var args = new ExpanderSetResultAction.Args(m_args.resultInfo);
            // The result popup is queued before this action removes itself, so resultInfo moves on
            // to the next screen.
            dispatcher.AddPopupAction<ExpanderSetResultAction>(args);
            RemoveSelf();
        }
        
    }
}
