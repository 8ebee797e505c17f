/*
 * Holds the widgets of the item-use confirmation popup, which ItemUseConfirmAction fills and
 * wires.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class ItemUseConfirmView : Brirezo.Core.View
	{
	    public Button closeButton;
        public Button useButton;

		public ImageLazyLoader icon;
		public Text itemName;
		public Text description;
		public GameObject warning;
	}
}
