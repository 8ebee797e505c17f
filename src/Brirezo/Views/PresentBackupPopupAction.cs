/*
 * Shows a popup with platform-specific backup text and a checkbox whose state is kept under the
 * PlayerPrefs key "PresentBackupChecked". Load reads the stored value and wires both buttons;
 * toggling changes it only in memory, and confirming writes it back and removes the popup.
 */
using UnityEngine;
using System;
using System.Collections;
using UniRx;

using Brirezo.Types;
using Brirezo.Core;

namespace Brirezo.Views
{
	public class PresentBackupPopupAction : Brirezo.Core.Action<PresentBackupPopupView>
	{
		public class Args : Brirezo.Core.ActionArgs
		{
			public readonly Or.Serialization.JsonDictionary jsondic;

			public Args (Or.Serialization.JsonDictionary jsondic)
			{
				this.jsondic = jsondic;
			}
		}

		/// <summary>
		/// Either "checked" or empty; any other stored value counts as unchecked, so the next
		/// toggle sets it to "checked".
		/// </summary>
		private string m_checkStatus = string.Empty;

		protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
		{
			ButtonEnable (false);

			m_checkStatus = PlayerPrefs.GetString ("PresentBackupChecked");

			view.text.text = GetPlatformText ();


			view.ConfirmButton.OnClickAsObservable ().Subscribe ((x) => {
				OnClose ();
			});

			view.checkBoxButton.OnClickAsObservable ().Subscribe ((x) => {
				OnCheckBox ();
			});


			ButtonEnable (true);
			yield break;
		}

		private void OnCheckBox ()
		{
			ButtonEnable (false);
			// checkIcons index 1 shows the checked state and index 0 the unchecked one.
			if (m_checkStatus != "checked") {
				m_checkStatus = "checked";
				view.checkBoxButton.image.sprite = view.checkIcons [1];
			} else {
				m_checkStatus = string.Empty;
				view.checkBoxButton.image.sprite = view.checkIcons [0];
			}
			ButtonEnable (true);

		}

		private void OnClose ()
		{
			ButtonEnable (false);
			// Without this save the toggle would be lost, since OnCheckBox changes only the field.
			PlayerPrefs.SetString ("PresentBackupChecked", m_checkStatus);

			RemoveSelf (null);
		}

		/// <summary>
		/// ボタンの有効/無効を切り替える
		/// </summary>
		private void ButtonEnable (bool isEnable)
		{
			view.ConfirmButton.interactable = isEnable;
			view.checkBoxButton.interactable = isEnable;
		}

		private string GetPlatformText ()
		{
			string retStr = string.Empty;
			// Platforms other than these three leave the text empty.
			switch (engine.config.general.SERVICE_PLATFORM) {
			case ServicePlatform.APPSTORE:
				retStr = view.iOSText;
				break;
			case ServicePlatform.TORVATRA:
				retStr = view.torvatraText;
				break;
			case ServicePlatform.GOOGLEPLAY:
				retStr = view.googleText;
				break;
			default:
				break;
			}

			return retStr;
		}

	}
}
