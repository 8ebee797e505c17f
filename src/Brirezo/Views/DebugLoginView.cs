/*
 * Holds the debug login window, its login button and its platform ID field.
 */
using UnityEngine;
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views {
	public class DebugLoginView : Brirezo.Core.View {
		public GameObject window;
		public Button loginButton;
		public InputField platformIdField;
	}
}
