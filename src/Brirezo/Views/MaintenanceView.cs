/*
 * Holds the caption, message and button that MaintenanceAction uses.
 */
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views {

	public class MaintenanceView : Brirezo.Core.View
	{
		public Text		caption = null;
		public Text		message = null;
		public Button	button = null;
	}
}
