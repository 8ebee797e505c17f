/*
 * Holds the payment test screen's button, item panel, item buttons and labels, and the message
 * text.
 */
namespace Brirezo.Views
{
	using UnityEngine;
	using Brirezo.Core;
	using UnityEngine.UI;
	
	public class TestPaymentView : View
	{
		public Button button;
		public GameObject items;
		public Button[] itemButtons;
		public Text[] itemNames;

		public Text message;

	}
}
