/*
 * Layout shared by the filter popups: header, decide button, job filter buttons and sort buttons,
 * all read by CardFilterPopupAction.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class FilterPopupView : Brirezo.Core.View
	{
		public PopupHeader header;
		public Button decideButton;
		public Views.FilterPopup.FilterPopupButtons filterButtons;
		public Views.FilterPopup.SortPopupButtons sortButtons;
    }
}
