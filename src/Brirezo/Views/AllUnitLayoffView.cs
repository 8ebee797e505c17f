/*
 * Holds the references the layoff action uses: the header with its close button, the card panel,
 * the layoff button and the stamp movie.
 */
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Types;
using Brirezo.Views.AllUnit;
using UnityEngine.UI;
using Or.UI;

namespace Brirezo.Views
{
	public class AllUnitLayoffView : Brirezo.Core.View
	{
		public PopupHeader header;
		public AllUnitLayoffPanel layoffPanel;
		public Button layoffButton;

		public LWFPX LWF_STAMP;
	}
}
