/*
 * Fills a before-and-after panel for an item conversion, showing each record's name with its
 * quantity and loading each icon from "image_id".
 */
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Or.UI;
using Brirezo;
using Brirezo.Helpers;

public class FinishItem : MonoBehaviour {

	public ImageLazyLoader ItemIcon_Before;

	public ImageLazyLoader ItemIcon_After;

	public Text text_ItemName_Before;
	public Text text_ItemName_After;

	public void WindowInit (JsonDictionary _BeforeItem, JsonDictionary _AfterItem)
	{
		// Quantity is read as a string, e.g. quantity "3" yields "name x3".
		text_ItemName_Before.text = (string)_BeforeItem["item_name"] + " x" + (string)_BeforeItem["quantity"];
		text_ItemName_After.text = (string)_AfterItem["item_name"] + " x" + (string)_AfterItem["quantity"];

		ItemIcon_Before.Load(ImageHelper.GetItemIconPath((int)_BeforeItem["image_id"]), -1.0f, false);
		ItemIcon_After.Load(ImageHelper.GetItemIconPath((int)_AfterItem["image_id"]), -1.0f, false);
	}
}
