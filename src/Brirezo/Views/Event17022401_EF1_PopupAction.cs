/*
 * Plays one LWF animation as a popup. After the configured wait, it initialises the named file and
 * movie clip, plays a sound and records the clip's total frames. Update then polls the current
 * frame until it reaches that total. The popup then either removes itself or waits for a tap,
 * depending on the stored auto-delete flag.
 */
using System;
using System.Collections.Generic;
using Or.Serialization;
using Or.UI;
using UnityEngine.UI;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Types;
using UnityEngine;
using Brirezo.Core;
using System.Collections;


namespace Brirezo.Views
{
	public class Event17022401_EF1_PopupAction : Brirezo.Core.Action<Event17022401_EF1_PopupView>
	{
		private Args m_args;
        private int	 m_totalFrame;
		private int  m_frameCount;
		private bool m_isViewLoad;
		private bool m_isAutoDelete;
		private bool m_isFrameOver;

        public class Args : ActionArgs {
            public readonly string LWFfileName;
            public readonly string MCName;
            public readonly bool   isAutoDelete;
			public readonly float  waitTime;

            public Args(string LWFfileName, string MCName, bool isAutoDelete, float waitTime) {
                this.LWFfileName   = LWFfileName;
                this.MCName		   = MCName;
				this.isAutoDelete  = isAutoDelete;
				this.waitTime	   = waitTime;
            }
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
            this.m_args = eventData.args as Args;
            if( this.m_isAutoDelete == false ) {
				this.view.effectLWF.setIsAutoDelete(false);
            	this.view.tapArea.onClick.AddListener(OnClickTapArea);
			}else{
				this.view.effectLWF.setIsAutoDelete(true);
			}

            this.view.effectLWF.setLWFfileName(this.m_args.LWFfileName);
            this.view.effectLWF.setMovieClipName(this.m_args.MCName);

			// Delay in seconds from Args.waitTime before the animation is initialised.
			yield return new WaitForSeconds(this.m_args.waitTime);

			this.view.effectLWF.Init();

			var sound = Or.DI.Container.Get<SoundService>();
			sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_WORDS);

            this.m_totalFrame	= this.view.effectLWF.getTotalFrame();
			this.m_isAutoDelete	= this.m_args.isAutoDelete;
			// Update polls frames only after this is set, so nothing is tracked during the wait.
			this.m_isViewLoad	= true;
			yield break;
        }

		private void Update() {
			if(this.m_isViewLoad && !this.m_isFrameOver) {
				this.m_frameCount = this.view.effectLWF.getCurrentFrame();
				// Playback counts as finished once the current frame reaches or passes the
				// recorded total.
				if(this.m_frameCount >= this.m_totalFrame) {
					this.m_isFrameOver = true;
				}
			}
			if(this.m_isFrameOver && this.m_isAutoDelete) {
				// Cleared first so AutoDelete runs only once, although Update keeps running.
				this.m_isAutoDelete = false;
				this.AutoDelete();
			}
		}
		/// <summary>
		/// 自動消去
		/// </summary>
		private void AutoDelete() {
            RemoveSelf(null);
		}

        /// <summary>
        /// タップで消去
        /// </summary>
        private void OnClickTapArea() {
			// Taps during playback are ignored; the popup closes only after the last frame.
			if(this.m_isFrameOver) {
				this.RemoveSelf(null);
			}
        }

    }
}
