/*
 * Shows an alert popup or a safety popup under a shared base and reports which confirm button was
 * pressed through EnterEvent, true for alert and false for safety. setUP hides both and wires the
 * buttons, which do not close anything themselves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Services;

public class DungeonDefconPopup : MonoBehaviour {

	[SerializeField] GameObject PopupBase;
	[SerializeField] GameObject AlertPopup;
	[SerializeField] Button AlertEnterButton;
	[SerializeField] GameObject SafetyPopup;
	[SerializeField] Button SafetyEnterButton;

	public event Action<bool> EnterEvent;

	public void AlertPopupActive(bool _isActive)
	{
		// PopupBase follows whichever call came last, so closing one popup turns the base off even
		// while the other is open.
		PopupBase.SetActive(_isActive);
		AlertPopup.SetActive(_isActive);
	}

	public void SafetyPopupActive(bool _isActive)
	{
		PopupBase.SetActive(_isActive);
		SafetyPopup.SetActive(_isActive);
	}
		

	public void setUP()
	{
		AlertPopupActive (false);
		SafetyPopupActive (false);

		AlertEnterButton.onClick.AddListener(OnClickAlertEnterButton);
		SafetyEnterButton.onClick.AddListener(OnClickSafetyEnterButton);
	}
		

	public void OnClickAlertEnterButton()
	{
		if(null != EnterEvent){
			EnterEvent( true );
		}
	}

	public void OnClickSafetyEnterButton()
	{
		if(null != EnterEvent){
			EnterEvent( false );
		}
	}

}
