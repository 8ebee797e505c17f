/*
 * Holds the caption, message and retry button that ErrorAction uses.
 */
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views {

	public class ErrorView : Brirezo.Core.View
	{
		public Text		caption = null;
		public Text		message = null;
		public Button	button = null;
	}
}
