/*
 * Popup that plays one LWF movie clip after a delay and then closes. OnViewLoad applies the file
 * and clip names from Args, waits waitTime seconds, initialises the player, plays a sound and
 * records the clip's total frame count, then flags itself loaded. Update polls the current frame
 * once loaded and marks the clip finished when it reaches the total. From then on the popup closes
 * itself when auto-delete is on, or waits for a tap on tapArea.
 */
namespace Brirezo.Views
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    using Brirezo.Core;
    using Brirezo.Services;
    using Brirezo.Types;

    /// <summary>
    /// 会話イベント後のエフェクト用ポップアップアクション.
    /// </summary>
    public class Event16042201_EF1_PopupAction : Action<Event16042201_EF1_PopupView>
    {
        public class Args : ActionArgs
        {
            public readonly string LWFfileName;
            public readonly string MCName;
            public readonly bool isAutoDelete;
            public readonly float waitTime;

            public Args(string LWFfileName, string MCName, bool isAutoDelete, float waitTime)
            {
                this.LWFfileName = LWFfileName;
                this.MCName = MCName;
                this.isAutoDelete = isAutoDelete;
                this.waitTime = waitTime;
            }
        }

        private Args m_args;

        private int m_totalFrame;
        private int m_frameCount;
        private bool m_isViewLoad;
        private bool m_isAutoDelete;
        private bool m_isFrameOver;

        //-----------------------------------
        // 初期化
        //
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;

            if (!m_isAutoDelete)
            {
                view.effectLWF.setIsAutoDelete(false);
                view.tapArea.onClick.AddListener(OnClickTapArea);
            }
            else
            {
                view.effectLWF.setIsAutoDelete(true);
            }


            view.effectLWF.setLWFfileName(m_args.LWFfileName);
            view.effectLWF.setMovieClipName(m_args.MCName);

            // The movie is initialised only after this delay, so frame polling in Update cannot
            // start before waitTime has passed.
            yield return new WaitForSeconds(m_args.waitTime);

            view.effectLWF.Init();

            Services.SoundService se = Or.DI.Container.Get<Services.SoundService>();
            se.Se.Play(SystemSoundType.Codes.SYNTHESIS_WORDS, true);

            m_totalFrame = view.effectLWF.getTotalFrame();
            m_isAutoDelete = m_args.isAutoDelete;
            // Set last so Update never compares frames against an unset total.
            m_isViewLoad = true;
            yield break;
        }

        private void Update()
        {
            if(m_isViewLoad == true && m_isFrameOver == false){
                m_frameCount = view.effectLWF.getCurrentFrame();

                if(m_frameCount >= m_totalFrame){
                    m_isFrameOver = true;
                }
            }

            if(m_isFrameOver == true && m_isAutoDelete == true){
                // Cleared before removal so RemoveSelf is requested once, not on every later
                // frame.
                m_isAutoDelete = false;
                AutoDelete();
            }
        }

        private void AutoDelete(){
            RemoveSelf();
        }

        /// <summary>
        /// タップ領域をタップ
        /// </summary>
        private void OnClickTapArea()
        {
            // Taps during playback are ignored; only a finished clip can be dismissed.
            if (m_isFrameOver == true)
            {
                RemoveSelf();
            }
        }
    }
}
