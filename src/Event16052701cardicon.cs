/*
 * Shows or hides the assign marker object on a card icon.
 */
using UnityEngine;

public class Event16052701cardicon : MonoBehaviour {
	public GameObject assignIcon;

	public void setAssignIcon(bool isSetActive){
		assignIcon.SetActive(isSetActive);
	}
}
