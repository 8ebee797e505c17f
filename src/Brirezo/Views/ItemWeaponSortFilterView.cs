/*
 * Holds the weapon sort popup's buttons, its sort, job and equipment filter panels, and the
 * separator shown with the equipment panel.
 */
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Views.Item;

namespace Brirezo.Views
{
	public class ItemWeaponSortFilterView : Brirezo.Core.View
	{
		public Button closeButton;
		public Button acceptButton;
		public SortSelectPanel sortSelectPanel;
		public JobFilterSelectPanel jobFilterSelectPanel;
		public EquipFilterSelectPanel equipFilterSelectPanel;
		public GameObject separator;
	}
}
