/*
 * Fills one effect row: loads the icon for item_id, shows the description, and shows expire_date
 * with dashes turned into slashes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Or.Serialization;

namespace Brirezo.Views.Mypage
{
	public class EffectItem : MonoBehaviour
	{
		public ImageLazyLoader icon;
		public Text detail;
		public Text timer;

		public void Initialize(JsonDictionary effect)
		{
			icon.Load(ImageHelper.GetItemIconPath((Int32) effect["item_id"]));
			detail.text = (String) effect["description"];
			timer.text = effect["expire_date"].ToString(). Replace("-","/");

		}
	}
}
