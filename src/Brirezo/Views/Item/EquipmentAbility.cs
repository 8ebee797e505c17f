/*
 * Fills one equipment ability row from a JSON dictionary with display_status, value and
 * param_type_name strings. It then shows either the text label or the lazily loaded icon.
 */
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Item {
	public class EquipmentAbility : MonoBehaviour {

		[SerializeField]
		Brirezo.Helpers.ImageLazyLoader _captionImage;
		[SerializeField]
		Text _valueText;
		[SerializeField]
		Text _displayText;

		private JsonDictionary _abilityInfo;

		/// <summary>
		/// Write-only: the name is turned into an icon path and loaded, and nothing stores it for
		/// reading back.
		/// </summary>
		public string caption {
			set {
				_captionImage.Load(ImageHelper.GetAbilityIconPath(value));
			}
		}

		public string value {
			get {
				return _valueText.text;
			}
			set {
				_valueText.text = value;
			}
		}

		public string displayText {
			get {
				return _displayText.text;
			}
			set {
				_displayText.text = value;
			}
		}

		public void SetItem(JsonDictionary ability, string type = "text") {
			_abilityInfo = ability;
			displayText = (string)ability["display_status"];
			value = (string)ability["value"];
			caption = (string)ability["param_type_name"];

			// A type other than "text" or "icon" leaves the active state of both objects
			// unchanged.
			switch (type) {
				case "text":
					_captionImage.gameObject.SetActive(false);
					_displayText.gameObject.SetActive(true);
					break;

				case "icon":
					_captionImage.gameObject.SetActive(true);
					_displayText.gameObject.SetActive(false);
					break;
			}
		}
	}
}
