/*
 * Holds scene references for the main event popup: header, navigation buttons, three quantity
 * pickers, set and make buttons, and the pumpkin meter animator, with no logic of its own.
 */
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Views.Event2015Halloween;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class Event2015HalloweenView : Brirezo.Core.View
	{
		public PopupHeader header;
		public Button guideButton;
		public Button territoryButton;
		public Button questButton;
		public Button clickableArea;
		public Image rightPanelBackgroundImage;
		public NumberEditor numberEditor1;
		public NumberEditor numberEditor2;
		public NumberEditor numberEditor3;
		public Button setButton;
		public Button makeButton;
		public PumpkinAnimator pumpkinAnimator;
	}
}
