/*
 * Shows the resulting stone item as "name xquantity" and loads its icon from "image_id".
 */
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Or.UI;
using Brirezo;
using Brirezo.Helpers;

public class FinishStone : MonoBehaviour {
	public ImageLazyLoader ItemIcon_After;

	public Text text_ItemName_After;

	public void WindowInit (JsonDictionary _AfterItem)
	{
		text_ItemName_After.text = (string)_AfterItem["item_name"] + " x" + (string)_AfterItem["quantity"];
		ItemIcon_After.Load(ImageHelper.GetItemIconPath((int)_AfterItem["image_id"]), -1.0f, false);
	}
}
