/*
 * Holds the Inspector-set references the class-up tab fills: a container shown only when a
 * class-up is offered, before and after icons and names, the needed level and gold, and one
 * ButtonGroup per item row.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.DI;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class AllUnitClassupTabView : Brirezo.Core.View
	{
		public GameObject container;
		public CardBoxIcon prevCharaIcon;
		public Text prevClassName;
		public CardBoxIcon nextCharaIcon;
		public Text nextClassName;
		public Text needLevel;
		public Text needGold;
		public ButtonGroup[] buttons;

		[System.Serializable]
		public struct ButtonGroup
		{
			public GameObject area;
			public Text itemName;
			public Text itemQuantity;
			public ImageLazyLoader itemImage;
			public Button button;
		}
	}
}
