/*
 * Types a string into a Text one step at a time, waiting countTime seconds per step. Play starts
 * the Count coroutine, and Skip stops it and jumps to the end. Both paths finish in InnerComplete,
 * which writes the full text, waits one more step, clears isPlay and then runs the callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

namespace Brirezo.Components.UI
{
	public class TextAnimator : MonoBehaviour
	{
		[SerializeField]
		Text m_target;

		Coroutine m_activeCoroutine;

		public Text target
		{
			get
			{
				// Uses the inspector's Text if one is assigned; otherwise it finds one on this
				// object and caches it.
				return m_target != null ? m_target : (m_target = GetComponent<Text>());
			}
		}

		public string text { get; private set; }
		public bool isPlay { get; private set; }

		public float countTime = 0.03f;

		public void Play( string text, Action callbackOnce = null )
		{
			this.text = text;
			isPlay = true;
			m_activeCoroutine = StartCoroutine( Count( callbackOnce ) );
		}

		public void PlayImmediate( string text )
		{
			target.text = text;
			isPlay = false;
		}

		public void Skip( Action callbackOnce = null )
		{
			// The callback given to Skip runs. The one given to Play does not, because its
			// coroutine is stopped before it reaches Complete.
			if( m_activeCoroutine == null ) { return; }
			StopCoroutine( m_activeCoroutine );
			m_activeCoroutine = null;
			Complete( callbackOnce );
		}

		public void Clear()
		{
			PlayImmediate( string.Empty );
		}

		IEnumerator Count( Action callback = null )
		{
			for( int i = 0; i < text.Length; i++ )
			{
				// Shows prefixes of length 0 up to Length-1. For "abc" that is "", "a" and "ab",
				// and then InnerComplete writes "abc".
				target.text = text.Substring( 0, i );
				yield return new WaitForSeconds( countTime );
			}

			Complete( callback );
		}

		void Complete( Action callback = null )
		{
			StartCoroutine( InnerComplete( callback ) );
		}

		IEnumerator InnerComplete( Action callback = null )
		{
			target.text = text;
			yield return new WaitForSeconds( countTime );

			isPlay = false;

			if( callback != null ) { callback(); }
		}
	}
}
