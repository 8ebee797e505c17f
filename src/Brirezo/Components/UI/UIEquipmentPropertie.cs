/*
 * Wraps one effect row: caption selects the ImageSelector entry with that key, and value shows a
 * number. UIEquipmentDetail sets caption to the effect's key name.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.UI;
using Or.DI;

namespace Brirezo.Components.UI
{
	public class UIEquipmentPropertie : MonoBehaviour
	{
		// プロパティの耐性名
		[SerializeField]
		private ImageSelector _captionImageSelector;
		
		// プロパティの値
		[SerializeField]
		private NumericText _valueNumericText;
		
		// プロパティの耐性名
		public string caption
		{
			get
			{
				return _captionImageSelector.selectedKey;
			}
			set
			{
				_captionImageSelector.selectedKey = value;
			}
		}
		
		// プロパティの値
		public int value
		{
			get
			{
				return _valueNumericText.number;
			}
			set
			{
				_valueNumericText.number = value;
			}
		}
	}
}
