/*
 * Switches an Image's sprite by a string state key and toggles its visibility. Setting state or
 * visible, or editing the component in the inspector, reruns Validate. Validate picks the first
 * ViewState whose key equals the current state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace Or.UI
{
	public class StateImage : MonoBehaviour
	{
		[System.Serializable]
		public class ViewState
		{
			public string state;
			public Sprite sprite;
		}
		public Image target;
		public bool fitNativeSize;
		[SerializeField]
		private string m_state;
		[SerializeField]
		private ViewState[] states;
		[SerializeField]
		private bool m_visible = true;
		public bool visible
		{
			get
			{
				return m_visible;
			}
			set
			{
				m_visible = value;
				Validate();
			}
		}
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
		/// If no entry matches, the sprite and size are left as they are, but enabled still follows
		/// visible, so hiding works for any state.
		/// </summary>
		private void Validate()
		{
			ViewState viewState = (from i in states
				where i.state == state
				select i).FirstOrDefault();
			if (viewState != null)
			{
				target.sprite = viewState.sprite;
				if (fitNativeSize)
				{
					target.rectTransform.sizeDelta = new Vector2(viewState.sprite.texture.width, viewState.sprite.texture.height);
				}
			}
			target.enabled = visible;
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
