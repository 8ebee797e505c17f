/*
 * Holds the item popup's references: header, lazily loaded icon, name and count texts, type
 * selector and confirm button.
 */
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Or.UI;

namespace Brirezo.Views
{
    public class Event16120901ItemGetView : Brirezo.Core.View
    {
		public PopupHeader header;
		public ImageLazyLoader icon;
		// Item
		public Text itemName;
		public ImageSelector itemType;
		public Text itemCount;
		public Button button;
    }
}
