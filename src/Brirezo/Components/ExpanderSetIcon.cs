/*
 * Fills an expander icon slot: it loads the icon image for a nonzero id and shows or hides the
 * extended and set-frame markers.
 */
namespace Brirezo.Components
{
	using UnityEngine;
	using Brirezo.Helpers;

	public class ExpanderSetIcon : MonoBehaviour
	{
		public ImageLazyLoader icon;
		public GameObject extended;
		public GameObject setFrame;

		public void SetItem(int expanderIconId = 0, bool isExtended = false, bool isSet = false)
		{
			// An id of 0 means an empty slot, so the icon object is hidden instead of loaded.
			if (expanderIconId != 0)
			{
				//フレーム情報のセット
				icon.gameObject.SetActive(true);
				icon.Load(Brirezo.Helpers.ImageHelper.GetExpanderIconPath(expanderIconId),-1,false);
			}
			else
			{
				//フレーム無効化
				icon.gameObject.SetActive(false);
			}
			extended.gameObject.SetActive(isExtended);
			setFrame.gameObject.SetActive(isSet);
		}
	}
}
