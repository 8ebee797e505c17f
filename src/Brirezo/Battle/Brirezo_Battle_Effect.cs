/*
 * Wraps battle effect animations: Effect controls one MovieClip, and NumberEffect drives a row of
 * digit clips frame by frame. Effect.PlayOnce hooks an enterFrame handler on the clip's current
 * LWF movie and counts frames until the movie stops or the limit is reached. Finish then clears
 * the handler, destroys the GameObject, nulls the clip and runs the callback. The PlayOnceX pair
 * instead parks the clip on its last frame, and DeleteX must be called later to destroy it.
 * NumberEffect has no loop of its own, so its owner must call Update once per frame after Play.
 */
using System;
using UnityEngine;
using System.Collections;
using Brirezo.AS;


namespace Brirezo.Battle
{
	/**
	*	単発エフェクト単位のエフェクト
	*/
	public class Effect
	{
		/// <summary>
		/// Set to null by Finish and DeleteX; the guarded methods return early after that, but
		/// FinishX, DeleteX, Finish and blendMode still use it directly.
		/// </summary>
		public MovieClip m_mc;

		Action m_onComplete;
		/// <summary>
		/// Counted up by the enterFrame handlers and compared against the frame limit.
		/// </summary>
		int m_currentFrame;

		public Effect(MovieClip movieClip)
		{
			m_mc = movieClip;
		}

		public bool isFinish
		{
			get;
			private set;
		}

		public string blendMode
		{
			get{ return m_mc.blendMode;}
			set {m_mc.blendMode = value;}
		}

		public void PlayOnce(Action onComplete = null)
		{
			if (m_mc == null) return;
			PlayOnce(m_mc.totalFrames, onComplete);
		}

		/// <summary>
		/// Finishes on the enterFrame where the count reaches frames, so frames = 10 ends on the
		/// 10th call.
		/// </summary>
		public void PlayOnce(int frames, Action onComplete = null)
		{
			if (m_mc == null) return;
			m_onComplete = onComplete;
			m_mc.player.currentMovie.AddEventHandler("enterFrame", (LWF.Movie m) => 
			{
				m_currentFrame++;

				// Also ends early if the movie stops playing on its own before the count is
				// reached.
				if (!m.playing || m_currentFrame >= frames) Finish();
			});

			m_mc.GotoAndPlay(0);
			m_mc.visible = true;
		}

		public void PlayOnceX()
		{
			if (m_mc == null) return;
			PlayOnceX(m_mc.totalFrames);
		}

		/// <summary>
		/// Uses a strict greater-than, so frames = 10 ends on the 11th enterFrame, one later than
		/// PlayOnce; no callback is stored or run.
		/// </summary>
		public void PlayOnceX(int frames)
		{
			if (m_mc == null) return;
			m_mc.player.currentMovie.AddEventHandler("enterFrame", (LWF.Movie m) => 
			{
				m_currentFrame++;

				if (!m.playing || m_currentFrame > frames) FinishX();
			});

			m_mc.GotoAndPlay(0);
			m_mc.visible = true;
		}

		/// <summary>
		/// Keeps the GameObject alive and stops on the final frame, so the last image stays on
		/// screen until DeleteX.
		/// </summary>
		public void FinishX()
		{
			isFinish = true;
			ClearEventHandler( "enterFrame" );
			m_mc.GotoAndStop(m_mc.totalFrames);
		}

		public void DeleteX()
		{
			GameObject.Destroy(m_mc.gameObject);
			m_mc = null;
		}

		public void Play()
		{
			if (m_mc == null) 
				return;
			m_mc.GotoAndPlay(0);
			m_mc.visible = true;
		}

		public void PlaySetFrame(int _startframe)
		{
			if (m_mc == null) 
				return;
			m_mc.GotoAndPlay(_startframe);
			m_mc.visible = true;
		}

		/// <summary>
		/// Ends a PlayOnce run; the clip cannot be reused afterwards because it is destroyed and
		/// nulled.
		/// </summary>
		public void Finish()
		{
			isFinish = true;
			// Must run before m_mc is nulled, since ClearEventHandler returns early on a null
			// clip.
			ClearEventHandler("enterFrame");

			GameObject.Destroy( m_mc.gameObject );
			m_mc = null;

			// The callback runs last, after the clip is already gone.
			if (m_onComplete != null) m_onComplete();
		}

		public void SetPosition(Vector2 position)
		{
			if (m_mc == null) 
				return;
			m_mc.calculatedPosition2 = position;
		}

		public void SetColorMatrix(ArrayList matrix)
		{
		}

		public void AddEventHandler(string eventName, Action<LWF.Movie> handler)
		{
			if (m_mc == null) 
				return;
			m_mc.player.currentMovie.AddEventHandler(eventName, handler);
		}

		public void ClearEventHandler(string eventName)
		{
			if (m_mc == null) 
				return;
			m_mc.player.currentMovie.ClearEventHandler(eventName);
		}

		public void SetParent(Transform t)
		{
			if (m_mc == null) return;
			m_mc.transform.SetParent(t);
		}
	}

	public class NumberEffect
	{
		bool m_isFinish;

		/// <summary>
		/// Base length of the number animation; the constructor adds 2 plus one frame per digit
		/// clip.
		/// </summary>
		float m_maxFrame = 18;
		readonly string m_effectName;
		int m_playFrame = 3;

		Brirezo.AS.Sprite m_root;
		MovieClip[] m_movieclips;
		float m_currentFrame;
		int m_nextIndex;

		public NumberEffect(MovieClip[] effects, string effectName, Brirezo.AS.Sprite root)
		{
			m_movieclips = effects;
			m_effectName = effectName;
			m_root = root;

			// With 3 clips addFrame ends at 5, so m_maxFrame becomes 18 + 5 = 23.
			int addFrame = 2;
			Array.ForEach(m_movieclips, (MovieClip _) => addFrame++);
			m_maxFrame += addFrame;
		}

		public bool isFinish
		{
			get {return m_isFinish;}
		}

		public void Dispose()
		{
			GameObject.Destroy(m_root.gameObject);
			m_root = null;
			m_movieclips = null;
		}

		public void Play()
		{
			Array.ForEach(m_movieclips, clip => clip.visible = true);
		}

		/// <summary>
		/// Each call starts pending digits, then advances the frame counter; once it passes
		/// m_maxFrame every call hides the clips and reports finished.
		/// </summary>
		public void Update()
		{
			if (m_nextIndex < m_movieclips.Length) PlayEffect();

			// Scales elapsed time to a 30 fps frame count and caps it at 1, so a slow frame never
			// skips more than one step.
			float frame = 30 * Time.smoothDeltaTime;
			frame = frame < 1 ? frame : 1;
			m_currentFrame += frame;

			if (m_currentFrame >= m_maxFrame)
			{
				FinishEffect();
				m_isFinish = true;
			}
		}

		public void DownBrightness()
		{
		}

		public void resetColor()
		{
		}

		public void ResetScale()
		{
			Array.ForEach(m_movieclips, effect => effect.scale = 1);
		}

		private void PlayEffect()
		{
			switch (m_effectName)
			{
				case "damage":
					PlayByCountUp();
					break;
				default:
					PlayByImmediately();
					break;
			}
		}

		private void PlayByCountUp()
		{
			// Each digit starts once m_currentFrame reaches its index times m_playFrame.
			if (m_currentFrame >= m_nextIndex * m_playFrame)
			{
				var clip = m_movieclips[m_nextIndex];
				// Playback starts from frame 2; FinishEffect parks clips at frame 1. With
				// m_playFrame 3, digits start at counts 0, 3, 6 and so on, at most one per Update.
				clip.GotoAndPlay(2);
				m_nextIndex++;
			}	
		}

		private void PlayByImmediately()
		{
			Array.ForEach(m_movieclips, effect => 
			{
				effect.GotoAndPlay(2);
			});
			// Marks every digit as started so Update stops calling PlayEffect.
			m_nextIndex = m_movieclips.Length;
		}

		private void FinishEffect()
		{
			Array.ForEach(m_movieclips, effect =>
			{
				effect.visible = false;
				effect.GotoAndStop(1);
			});
		}
	}
}
