/*
 * Shows or hides the assignment icon object on request.
 */
using UnityEngine;

public class Event16122801cardicon : MonoBehaviour {

	public GameObject assignIcon;		// 編成アイコン表示区分

	public void setAssignIcon(bool isSetActive)
	{
		assignIcon.SetActive (isSetActive);
	}
}
