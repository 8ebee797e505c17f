/*
 * Inspector references for the unit menu; the three tab properties map INFO, EQUIP and CLASSUP to
 * the first three entries of tabButtons, which must hold at least three toggles.
 */
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Types;
using Brirezo.Views.AllUnit;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class AllUnitMenuView : Brirezo.Core.View
	{
		public enum TabTypes 
		{ 
			INFO, 
			EQUIP, 
			CLASSUP,
		}

		public PopupHeader header;
		public Toggle[] tabButtons;
		public Toggle infoButton { get { return tabButtons[0]; } }
		public Toggle equipButton { get { return tabButtons[1]; } }
		public Toggle classupButton { get { return tabButtons[2]; } }

	}
}
