/*
 * Wraps one AudioSource in a small play/pause/stop state machine with fades. Play, Resume, Pause
 * and Stop set the state and a time counter. Update advances the counter each frame and sets the
 * source volume to Volume × DuckVolume × fade. When the counter reaches the clip length, Update
 * completes a pending pause or stop, rewinds a loop, or fires onFinish.
 */
using UnityEngine;
using Brirezo.Services;
using Or;

namespace Brirezo.Sound
{
	[RequireComponent(typeof(AudioSource))]
	public class SoundWrapper : MonoBehaviour
	{
		public float Volume { get; set; }
		public float DuckVolume { get; set; }

		enum State
		{
			Idle,
			Play,
			ToPause,
			ToStop
		}

		private System.Action m_onFinish = null;
		private State m_state = State.Idle;
		private float m_playingTime = 0.0f;
		private float m_fadeInTime = 0.0f;
		private float m_fadeInStart = 0.0f;
		private float m_fadeOutTime = 0.0f;
		private float m_fadeVolume = 1.0f;

		/// <summary>
		/// Start chooses the base volume by the GameObject's name. Mute takes priority, then BGM,
		/// SE and CharactersVoice in that order.
		/// </summary>
		public void Start()
		{
			var service = Or.DI.Container.Get<SoundService>();
			if(service.Mute)
			{
				Volume = 0f;
			}
			else if(name.IndexOf("BGM") > 0)
			{
				Volume = service.Bgm.bgmVolume;
			}
			else if(name.IndexOf("SE") > 0)
			{
				Volume = service.Se.seVolume;
			}
			else if(name.IndexOf("CharactersVoice") >= 0)
			{
				Volume = service.Voice.voiceVolume;
			}
			DuckVolume = 1f;
		}

		public void Update()
		{
			if(GetComponent<AudioSource>() == null || m_state == State.Idle)
			{
				return;
			}

			// The counter is game time, not the source position, which is why pause and stop can
			// move it to run a fade.
			m_playingTime += Time.deltaTime;
			if(m_playingTime >= GetComponent<AudioSource>().clip.length)
			{
				// Here ToPause or ToStop is called with no fade, so the pending pause or stop
				// happens at once.
				if(m_state == State.ToPause)
				{
					ToPause();
				}
				else if(m_state == State.ToStop)
				{
					ToStop();
				}
				else if(GetComponent<AudioSource>().loop)
				{
					// Looping resyncs the counter to the source and measures the fade-in from 0
					// again, so the fade-in repeats on each loop.
					m_playingTime = GetComponent<AudioSource>().time;
					m_fadeInStart = 0f;
				}
				else if(m_onFinish != null)
				{
					m_state = State.Idle;
					m_onFinish();
					m_onFinish = null;
				}
			}
			else if(m_playingTime >= m_fadeInStart && m_playingTime < m_fadeInStart + m_fadeInTime)
			{
				// Fade-in of 2 s gives 0.25 at 0.5 s into the clip (or after the resume point).
				m_fadeVolume = (m_playingTime - m_fadeInStart) / m_fadeInTime;
			}
			else if(m_playingTime > GetComponent<AudioSource>().clip.length - m_fadeOutTime)
			{
				// With a 30 s clip and a 3 s fade-out, at 28.5 s this gives (30 − 28.5) / 3 = 0.5.
				// With m_fadeOutTime at 0 this branch is never reached.
				m_fadeVolume = (GetComponent<AudioSource>().clip.length - m_playingTime) / m_fadeOutTime;
			}
			else
			{
				m_fadeVolume = 1f;
			}

			GetComponent<AudioSource>().volume = Volume * DuckVolume * m_fadeVolume;
		}

		/// <summary>
		/// The public Play loops by default (once = false), while ToPlay's own default is true.
		/// </summary>
		public void Play(bool once = false, float fadeInTime = 0f, float fadeOutTime = 0f, System.Action onFinish = null)
		{
			if(GetComponent<AudioSource>() != null)
			{
				ToPlay(once, fadeInTime, fadeOutTime, onFinish);
			}
		}

		public void Resume(float fadeInTime = 0f)
		{
			if(GetComponent<AudioSource>() != null)
			{
				ToResume(fadeInTime);
			}
		}

		public void Pause(float fadeOutTime = 0f)
		{
			if(GetComponent<AudioSource>() != null)
			{
				ToPause(fadeOutTime);
			}
		}

		public void Stop(float fadeOutTime = 0f)
		{
			if(GetComponent<AudioSource>() != null)
			{
				ToStop(fadeOutTime);
			}
		}


		private void ToPlay(bool once = true, float fadeInTime = 0f, float fadeOutTime = 0f, System.Action onFinish = null)
		{
			m_state = State.Play;
			m_playingTime = 0f;
			m_fadeInStart = 0f;
			m_fadeInTime = fadeInTime;
			m_fadeOutTime = fadeOutTime;
			m_onFinish = onFinish;

			GetComponent<AudioSource>().loop = !once;

			// Stop before Play restarts the clip from its beginning.
			GetComponent<AudioSource>().Stop();
			GetComponent<AudioSource>().Play();
		}

		private void ToResume(float fadeInTime = 0f)
		{
			m_state = State.Play;
			// The counter restarts from the source's own position so it keeps matching the clip;
			// the fade-in is measured from that resume point.
			m_playingTime = GetComponent<AudioSource>().time;
			m_fadeInStart = m_playingTime;
			m_fadeInTime = fadeInTime;

			GetComponent<AudioSource>().Play();
		}


		/// <summary>
		/// With a fade, the counter is moved to the start of the fade-out window, so the fade begins
		/// at once and the pause happens when it ends.
		/// </summary>
		private void ToPause(float fadeOutTime = 0f)
		{
			if(fadeOutTime > 0.0f)
			{
				m_state = State.ToPause;
				m_fadeOutTime = fadeOutTime;
				m_playingTime = GetComponent<AudioSource>().clip.length - fadeOutTime;
			}
			else
			{
				m_state = State.Idle;
				GetComponent<AudioSource>().Pause();
			}
		}

		private void ToStop(float fadeOutTime = 0f)
		{
			if(fadeOutTime > 0.0f)
			{
				m_state = State.ToStop;
				m_fadeOutTime = fadeOutTime;
				m_playingTime = GetComponent<AudioSource>().clip.length - fadeOutTime;
			}
			else
			{
				m_state = State.Idle;
				m_playingTime = 0.0f;
				GetComponent<AudioSource>().Stop();
				if(m_onFinish != null)
				{
					// onFinish is cleared after its call, so it fires at most once per Play.
					m_onFinish();
					m_onFinish = null;
				}
			}
		}
	}

}
