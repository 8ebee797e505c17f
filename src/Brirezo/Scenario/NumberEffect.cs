/*
 * Plays a row of digit clips built by EffectFactory.CreateDamageEffect on a float frame clock that
 * is advanced by Update. Play makes the clips visible, and Update starts the digits and ends them
 * all once the clock passes the maximum frame. Dispose destroys the shared root object.
 */
using System;
using Brirezo.AS;
using UnityEngine.UI;

namespace Brirezo.Scenario
{
	public class NumberEffect
	{

		bool m_isFinish = false;
		string m_effectName;
		float m_maxFrame = 18f;
		int m_playFrame = 3;
		Sprite m_root;
		MovieClip[] m_movieclips;
		float m_currentFrame = 0;
		int m_nextIndex = 0;

		public NumberEffect (MovieClip[] effects, string effectName, Sprite root)
		{
			m_movieclips = effects;
			m_effectName = effectName;
			m_root = root;

			//1つのエフェクトが18frame。それが次々と処理されるので合計frame数を足して最大frame数に足す
			int addFrame = 2;
			Array.ForEach (m_movieclips, _ => addFrame++);
			m_maxFrame += addFrame;
		}

		public bool isFinish { get { return m_isFinish; } }

		public void Dispose ()
		{
			UnityEngine.Object.Destroy (m_root.gameObject);
			m_root = null;
			m_movieclips = null;
		}

		public void Play ()
		{
			Array.ForEach (m_movieclips, (clip) => {
				clip.visible = true;
			});
		}

		public void Update ()
		{
			if (m_nextIndex < m_movieclips.Length) {
				PlayEffect ();
			}

			// The clock advances at 30 frames per second of smoothed delta time, capped at one
			// frame per Update call.
			float gap = 30 * UnityEngine.Time.smoothDeltaTime;
			gap = gap < 1 ? gap : 1;
			m_currentFrame += gap;
			if (m_currentFrame >= m_maxFrame) {
				FinishEffect ();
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
			Array.ForEach (m_movieclips, effect => {
				effect.scale = 1;
			});
		}

		private void PlayEffect ()
		{
			// Only "damage" staggers the digits. Every other number type starts all digits on the
			// first Update.
			switch (m_effectName) {
			case "damage":
				PlayByCountUp ();
				break;
			default:
				PlayByImmediately ();
				break;
			}
		}

		private void PlayByCountUp ()
		{
			// In count-up mode a digit starts on frame 0 and then each time the float frame count
			// reaches the next multiple of 3.
			if (m_currentFrame >= m_nextIndex * m_playFrame) {
				var clip = m_movieclips [m_nextIndex];
				clip.GotoAndPlay (2);
				m_nextIndex++;
			}
		}

		private void PlayByImmediately ()
		{
			Array.ForEach (m_movieclips, effect => {
				effect.GotoAndPlay (2);				
			});
			// Setting the index to the length stops Update from starting the digits again.
			m_nextIndex = m_movieclips.Length;
		}

		private void FinishEffect ()
		{
			Array.ForEach (m_movieclips, effect => {
				effect.visible = false;
				effect.GotoAndStop (1);
			});

		}
	}
}
