/*
 * Holds the parts of the item list screen: the list cell prefab, the scroll area, the view
 * selector, sort and quantity widgets, and one detail panel for each kind of item. The shown panel
 * is chosen by an exclusive activator. currentDetailPanel maps the activator's key back to the
 * matching panel.
 */
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components.UI;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Views.Item;

namespace Brirezo.Views
{
	public class ItemView : Brirezo.Core.View
	{
		public GameObject ListItem;
	    public Button closeButton;
	    public ItemViewSelector selector;
		public Brirezo.Components.UI.ScrollRect itemsScrollRect;
	    public GameObject items;
		public ExclusiveActivator detailActivator;
		public EquipmentDetailPanel equipmentDetailPanel;
		public MaterialDetailPanel materialDetailPanel;
		public SupplyDetailPanel supplyDetailPanel;
		public ExpanderDetailPanel expanderDetailPanel;
		public RuneDetailPanel runeDetailPanel;
		public ItemBoxQuantity itemBoxQuantity;
		public ItemSortButton itemSortButton;
		public GameObject NoItemCaption;

		public DetailPanel currentDetailPanel
		{
			get
			{
				// The known keys are "equipment", "material", "supply", "expander" and "rune". Any
				// other key, or no active panel, gives null.
				switch (detailActivator.activationKey) {
				case "equipment": return equipmentDetailPanel;
				case "material" : return materialDetailPanel;
				case "supply"   : return supplyDetailPanel;
				case "expander" : return expanderDetailPanel;
				case "rune"     : return runeDetailPanel;
				}
				return null;
			}
		}
	}
}
