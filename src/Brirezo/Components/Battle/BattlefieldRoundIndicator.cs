/*
 * Shows the round number and sets the image and outline color by it. Rounds of 10 or fewer use
 * "red" and m_redColor, and higher rounds use "normal", so round 11 appears normal.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;

namespace Brirezo.Components.Battle
{
	public class BattlefieldRoundIndicator : MonoBehaviour
	{
		[SerializeField]private ImageSelector m_image;
		[SerializeField]private Text m_text;
		[SerializeField]private Outline m_outline;
		[SerializeField]private Color m_normalColor;
		[SerializeField]private Color m_redColor;

		public int round
		{
			set
			{
				m_text.text = value.ToString();
				
				if (value <= 10)
				{
					m_image.selectedKey = "red";
					m_outline.effectColor = m_redColor;
				}
				else
				{
					m_image.selectedKey = "normal";
					m_outline.effectColor = m_normalColor;
				}
			}
		}
	}
}
