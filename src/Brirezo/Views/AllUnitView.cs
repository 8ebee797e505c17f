/*
 * Holds the two display modes of the unit screen, full and simple.
 */
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Types;
using Brirezo.Views.AllUnit;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class AllUnitView : Brirezo.Core.View
	{
		public AllUnitAllMode allMode;
		public AllUnitSimpleMode simpleMode;
	}
}
