/*
 * Animates a NumericText counting from one integer to another with an iTween value tween, which
 * calls OnUpdate and OnComplete by message name. OnComplete writes the exact target and fires the
 * callback once. Skip stops the tween and completes at once.
 */
using UnityEngine;
using System;
using Brirezo.Components;

namespace Brirezo.Components.UI
{
	[RequireComponent(typeof(NumericText))]
	public class CountAnimator : MonoBehaviour
	{
		#region private

		private NumericText		m_target;

		private Action			m_callback;

		private int 			m_targetValue;
		
		#endregion private

		#region accessor

		public NumericText target
		{
			get
			{
				return this.m_target != null
					? this.m_target
						: this.m_target = GetComponent<NumericText>();
			}
		}

		public int value
		{
			get
			{
			    return this.target.number;
			}
			set
			{
				target.number = value;
			}
		}

		#endregion accessor

	    #region publlic method

	    public void Play(int from, int to, float time = 1.0f, Action callback = null)
	    {
			// Equal values skip the tween and leave the text as it is, but the callback still
			// runs.
			if(from == to) {
				if(callback != null) {
					callback();
				}
				return;
			}

			m_targetValue = to;
			this.m_callback = callback;
			
			iTween.ValueTo(this.gameObject, iTween.Hash(	
				"from", from, 
				"to", to,
				"time", time,
				"onupdate", "OnUpdate",
				"oncomplete", "OnComplete"));
		}

		public void Skip() 
		{
			iTween.Stop(gameObject);
			OnComplete();
		}

		#endregion public method

		#region private method

		private void OnUpdate(
			float					value)
		{
			// Floored, so a tween value of 49.7 shows 49; the exact end value comes from
			// OnComplete.
			this.target.number = Mathf.FloorToInt(value);
		}
		
		private void OnComplete()
		{
			target.number = m_targetValue;
			
			if(m_callback != null)
			{
				Action callback = m_callback;
				// Cleared before the call so a later Skip does not invoke it twice.
				this.m_callback = null;
				callback();
			}
		}
		
		#endregion private method
	}
}
