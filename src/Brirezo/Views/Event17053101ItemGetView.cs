/*
 * Scene references the item popup action fills: the icon and stone image, the name, the type
 * selector, the count text and the confirm button.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class Event17053101ItemGetView : Core.View
	{
		public PopupHeader header;
		public ImageLazyLoader icon;
		public UnityEngine.UI.Image StoneIcon;
		public Text itemName;
		public ImageSelector itemType;
		public Text itemCount;
		public Button button;
	}
}
