/*
 * Card filter popup view; adds nothing to the shared filter popup layout.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Views.FilterPopup;

namespace Brirezo.Views
{
	public class CardFilterPopupView : FilterPopupView
	{}
}
