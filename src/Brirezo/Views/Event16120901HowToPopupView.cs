/*
 * Scene references for the how-to popup: the guide image, sized to its texture, and the header.
 */
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Or.UI;

namespace Brirezo.Views
{
    public class Event16120901HowToPopupView : Brirezo.Core.View
    {
		public Image howToImage;
		public PopupHeader header;
	}
}
