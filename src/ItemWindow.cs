/*
 * Fills an item detail panel from two JSON dictionaries. WindowClear hides the icon and the
 * captions and blanks every text. setWindowParams shows them again with the item's name,
 * description, held count and needed count, then starts loading the icon from the item's image_id.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Helpers;

public class ItemWindow : MonoBehaviour {
	[SerializeField] public GameObject ItemIconObj;
	[SerializeField] public Image ItemIconImage;
	[SerializeField] public ImageLazyLoader ItemIcon;
	[SerializeField] public Text text_ItemName;
	[SerializeField] public Text text_description;
	[SerializeField] public Text text_have;
	[SerializeField] public Text text_need;

	[SerializeField] public GameObject have_caption;
	[SerializeField] public GameObject need_caption;

	public void WindowClear(){
		ItemIconObj.SetActive(false);
		text_ItemName.text = string.Empty;
		text_description.text = string.Empty;
		text_have.text = string.Empty;
		text_need.text = string.Empty;
		need_caption.SetActive (false);
		have_caption.SetActive (false);
	}
	public void setWindowParams(JsonDictionary _selectedItem, JsonDictionary _Check_resDict){
		need_caption.SetActive (true);
		have_caption.SetActive (true);

		text_ItemName.text = (string)_selectedItem ["item_name"];
		text_description.text = (string)_selectedItem ["description"];
		text_have.text = (string)_selectedItem ["quantity"];
		text_need.text = (string)_Check_resDict ["item_data"] ["need_quantity"];

		Color nColor = text_need.color;
		// The held count turns red only when quantity is strictly below need_quantity; otherwise
		// it takes the need text's color, so equal counts stay uncolored.
		if ((int)_selectedItem ["quantity"] < (int)_Check_resDict ["item_data"] ["need_quantity"]) {
			text_have.color = Color.red;
		}else{
			text_have.color = nColor;
		}

		ItemIconObj.SetActive (true);
		// Clearing the sprite drops the previous item's icon before the new path is requested.
		ItemIconImage.sprite = null;
		ItemIcon.Load (ImageHelper.GetItemIconPath((int)_selectedItem["image_id"]), -1f, false);

	}
}
