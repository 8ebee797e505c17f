/*
 * Sets a SpriteRenderer's sprite from the first ViewState whose key equals the current state. This
 * runs again whenever state is assigned or an inspector value changes.
 */
using System.Linq;
using UnityEngine;
namespace Or.UI
{
	public class StateSprite : MonoBehaviour
	{
		[System.Serializable]
		public class ViewState
		{
			public string state;
			public Sprite sprite;
		}
		public SpriteRenderer target;
		[SerializeField]
		private string m_state;
		[SerializeField]
		private ViewState[] states;
		public string state
		{
			get
			{
				return m_state;
			}
			set
			{
				m_state = value;
				Validate();
			}
		}
		/// <summary>
		/// An unmatched state leaves the current sprite unchanged rather than clearing it.
		/// </summary>
		private void Validate()
		{
			ViewState viewState = (from i in states
				where i.state == state
				select i).FirstOrDefault();
			if (viewState != null)
			{
				target.sprite = viewState.sprite;
			}
		}
		private void OnValidate()
		{
			if (target != null)
			{
				Validate();
			}
		}
	}
}
