/*
 * Shows a resource amount as text and, when a maximum is given, as a slider fill of value/max with
 * a sprite swap when over the cap.
 */
using UnityEngine;
using Brirezo.Components.UI;

namespace Brirezo.Components
{
	public class ResourceGauge : MonoBehaviour
	{
		[SerializeField]
		UnityEngine.UI.Slider m_gauge;

		[SerializeField]
		NumericText m_valueText;
		
		public Sprite normalSprite;
		public Sprite maxSprite;
		public UnityEngine.UI.Image target;

		public void SetValue(int value)
		{
			m_valueText.number = value;
		}

		public void SetValue(int value,int max)
		{
			SetValue(value);
			m_gauge.value = (float)value / (float)max;

			if(target != null)
			{
				// Strictly greater: value 100 with max 100 fills the slider to 1 but keeps
				// normalSprite.
				if(value > max)
				{
					target.sprite = maxSprite;
				}
				else
				{
					target.sprite = normalSprite;
				}
			}
		}
	}
}
