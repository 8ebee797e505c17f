/*
 * A Button that switches its GameObject and its interactable state together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.Battle
{
	public class ClickableArea : Button
	{
		public void Show()
		{
			gameObject.SetActive(true);
			interactable = true;
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			interactable = false;
		}
	}
}
