/*
 * Holds the popup's close and accept buttons, separator, and the sort and filter button arrays,
 * all assigned in the inspector.
 */
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class ItemSortFilterPopupView : Brirezo.Core.View
	{
		public Button closeButton;
		public Button acceptButton;
		public GameObject separator;
		public Button[] SortButtons;
		public Button[] FilterButtons;
	}
}
