/*
 * Shows or hides a tree present from server data. The present is shown only when is_present exists
 * and is true and color_type exists. Its image is then picked by the color_type string.
 */
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views.Event2015Xmas
{
	public class TreePresents : MonoBehaviour
	{
		public Brirezo.Components.UI.ImageSelector present;

		public void SetTreePresent(JsonDictionary treePresent)
		{
			if(!treePresent.ContainsKey("is_present") || !(bool)treePresent["is_present"] || !treePresent.ContainsKey("color_type"))
			{
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
				present.selectedKey = treePresent["color_type"].ToString();
			}
		}
	}
}
