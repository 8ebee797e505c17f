/*
 * Wraps an LWF MovieClip to play it as an effect. PlayOnce counts frames through an enterFrame
 * handler and calls Finish when the movie stops or the frame limit is passed. Finish clears the
 * enterFrame handlers, destroys the clip's GameObject, drops the reference and then runs the
 * completion callback. After that the methods that check m_mc do nothing.
 */
using UnityEngine;
using System;
using System.Collections;
using Brirezo.AS;
using LWF;

namespace Brirezo.Scenario
{
	public class Effect
	{
		public MovieClip m_mc = null;
        private System.Action m_onComplete;
        /// <summary>
        /// Counts enterFrame callbacks; PlayOnce does not reset it.
        /// </summary>
        private int m_currentFrame = 0;

		public Effect(MovieClip movieClip)
		{
			m_mc = movieClip;
		}

		public bool isFinish { get; private set; }

        public string blendMode
        {
            get { return m_mc.blendMode; }
            set { m_mc.blendMode = value; }
        }

		/* methods */
        public void PlayOnce(System.Action onComplete = null)
        {
            if (m_mc == null)
            {
				return;
            }
			// The clip's total frame count is used as the limit.
			this.PlayOnce(m_mc.totalFrames, onComplete);
        }
        public void PlayOnce(int frames, System.Action onComplete = null)
        {
            if (m_mc == null)
            {
				return;
            }
            m_onComplete = onComplete;
			m_mc.player.currentMovie.AddEventHandler("enterFrame", (Movie m) => {
                m_currentFrame++;
                // With frames = 10 and a fresh counter, Finish runs on the eleventh callback, or
                // earlier if the movie stops playing.
                if (!m.playing || m_currentFrame > frames)
                {
				    this.Finish();
                }
			});
			m_mc.GotoAndPlay(0);
			m_mc.visible = true;
		}

        public void Play()
        {
            if (m_mc == null)
            {
                return;
            }
            m_mc.GotoAndPlay(0);
            m_mc.visible = true;
        }

        public void PlaySetFrame(int _startframe)
        {
            if (m_mc == null)
            {
                return;
            }
            m_mc.GotoAndPlay(_startframe);
            m_mc.visible = true;
        }

        public void Finish()
		{
            this.isFinish = true;
			// This removes all enterFrame handlers on the current movie, including any added
			// through AddEventHandler. It must run while m_mc is still set, because
			// ClearEventHandler returns early on null.
			this.ClearEventHandler("enterFrame");
			UnityEngine.Object.Destroy(m_mc.gameObject);
			m_mc = null;
            // The callback runs after the clip is destroyed and isFinish is set.
            if (m_onComplete != null) m_onComplete();
		}

        public void SetPosition(Vector2 position)
        {
			if (m_mc == null)
            {
				return;
            }
			m_mc.calculatedPosition2 = position;
		}

		public void SetColorMatrix(System.Collections.ArrayList matrix)
        {
		}

        public void AddEventHandler(string eventName, Action<LWF.Movie> handler)
        {
            if (m_mc == null)
            {
                return;
            }
            // Handlers are attached to the player's current movie, the same target that Finish
            // clears.
            m_mc.player.currentMovie.AddEventHandler(eventName, handler);
        }

        public void ClearEventHandler(string eventName)
        {
            if (m_mc == null)
            {
                return;
            }
            m_mc.player.currentMovie.ClearEventHandler(eventName);
        }

        /// <summary>  
        /// アクションをレイヤーに追加  
        /// </summary>  
        /// <param name="t">親とするtransform</param>
        public void SetParent(Transform t)
        {
            if (m_mc == null)
            {
                return;
            }
            // Reparents the clip's transform under the given layer.
            m_mc.transform.SetParent(t);
        }
	}
}
