/*
 * Plays a sound effect when the attached Button or Toggle is clicked while interactable. The key
 * comes from seName or, when that is empty, from seCode, and is passed to the SoundService taken
 * from the DI container.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Brirezo.Services;
using Brirezo.Types;

namespace Brirezo.Components
{
	[DisallowMultipleComponent]
	public class ButtonClickSEPlayer : MonoBehaviour, IPointerClickHandler
	{
		#region public

		public SystemSoundType.Codes seCode;

		/// <summary>
		/// When non-empty, this takes precedence over seCode.
		/// </summary>
		public string seName = string.Empty;

		#endregion public

		#region IPointerClickHandler

		public void OnPointerClick(
			PointerEventData		eventData)
		{
			if(CheckClick() == false){ return; }

			var key = !string.IsNullOrEmpty(seName) ? seName : SystemSoundType.GetKey(seCode);

			Or.DI.Container.Get<SoundService>().Se.Play(key, once : true);
		}

		#endregion IPointerClickHandler

		#region private

		/// <summary>
		/// Button takes precedence over Toggle; with neither present, the click is ignored and no
		/// sound plays.
		/// </summary>
		bool CheckClick()
		{
			var button = GetComponent<UnityEngine.UI.Button>();
			
			var toggle = GetComponent<UnityEngine.UI.Toggle>();

			if(button == null && toggle == null){ return false; }

			if(button != null)
			{
				return button.interactable;
			}
			else
			{
				return toggle.interactable;
			}
		}

		#endregion private
	}
}
