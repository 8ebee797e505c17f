/*
 * Shows one hint popup over a clicked element and works as a toggle, so opening the same ID twice
 * closes it. IDs 1 to 6 show the first popup type with a need count, ID 7 shows the second, and
 * any other ID closes it. save_id remembers the open ID, and 0 means closed.
 */
using UnityEngine;

public class OpenHintMessage : MonoBehaviour {
	[SerializeField] public GameObject popupObj;
	[SerializeField] public RectTransform myRectT;
	[SerializeField] public GameObject[] PopupTypes;
	[SerializeField] public UnityEngine.UI.Text needCount;

	int save_id = 0;

	public void Init(){
		Close ();
	}

	public void Open(int _glillID, RectTransform _glillRectT, int _needCount = 0){
		// Close resets save_id to 0, so calling Open with ID 0 while closed just closes again.
		if (save_id == _glillID) {
			Close ();
			return;
		}
		popupObj.SetActive (true);

		if (_glillID >= 1 && _glillID <= 6) {
			textEnable (0, _needCount);
		} else if (_glillID == 7) {
			textEnable (1);
		} else {
			Close ();
			return;
		}

		myRectT.anchoredPosition3D = new Vector3 (_glillRectT.anchoredPosition3D.x, _glillRectT.anchoredPosition3D.y, myRectT.anchoredPosition3D.z);
		save_id = _glillID;
	}

	public void Close(){
		textDisable ();
		myRectT.anchoredPosition3D = Vector3.zero;
		popupObj.SetActive (false);
		save_id = 0;
	}
    
	/// <summary>
	/// Every popup type is hidden first so only the chosen one stays visible.
	/// </summary>
	private void textEnable(int _index, int _needCount = 0){
		textDisable ();
		if (_index == 0) {
			needCount.text = _needCount.ToString ();
		}
		PopupTypes [_index].SetActive (true);
	}

	private void textDisable(){
		foreach (GameObject obj in PopupTypes) {
			obj.SetActive (false);
		}
	}

}
