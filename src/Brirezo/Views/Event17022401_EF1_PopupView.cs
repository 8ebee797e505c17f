/*
 * Widgets for the animation popup: the LWF player and a tap area.
 */
using Or.UI;
using Brirezo.Components;
using UnityEngine;
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class Event17022401_EF1_PopupView : Brirezo.Core.View
	{
		public LWFPX effectLWF;
		public Button tapArea;
		new public PopupHeader header;

	}
}
