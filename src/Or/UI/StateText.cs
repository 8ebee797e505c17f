/*
 * Sets a UI Text's content from the first ViewState whose key matches the state string. This is
 * reapplied on each state assignment and on inspector edits.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace Or.UI
{
	public class StateText : MonoBehaviour
	{
		[System.Serializable]
		public class ViewState
		{
			public string state;
			/// <summary>
			/// Multiline shows a multi-line edit box for this text in the inspector.
			/// </summary>
			[SerializeField]
			[Multiline]
			public string text;
		}
		public Text target;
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
		private void Validate()
		{
			ViewState viewState = (from i in states
				where i.state == state
				select i).FirstOrDefault();
			// An unmatched state leaves the existing text untouched.
			if (viewState != null)
			{
				target.text = viewState.text;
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
