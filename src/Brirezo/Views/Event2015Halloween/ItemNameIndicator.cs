/*
 * Shows an item's name text, and uses the category string as the state of the category icon,
 * hiding the icon when that string is null or empty.
 */
using Or.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Event2015Halloween
{
	public class ItemNameIndicator : MonoBehaviour
	{
		[SerializeField]
		StateImage m_categoryIcon;

		[SerializeField]
		Text m_nameText;

		public string itemName
		{
			set
			{
				m_nameText.text = value;
			}
		}

		public string category
		{
			set
			{
				m_categoryIcon.visible = !string.IsNullOrEmpty(value);
				m_categoryIcon.state = value;
			}
		}
	}
}
