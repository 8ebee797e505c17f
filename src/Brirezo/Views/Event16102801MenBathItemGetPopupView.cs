/*
 * Holds the popup's widget references, which Event16102801MenBathItemGetPopupAction fills and
 * wires to its confirm handler.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using UnityEngine.UI;
using UnityEngine;

namespace Brirezo.Views
{
	public class Event16102801MenBathItemGetPopupView : Brirezo.Core.View
	{
		public ImageLazyLoader ItemIconLazyLoader;
		public Text text_ItemName;
		public Text text_maintext;
		public Text text_ItemCount;
		public Button confirmButton;
		public GameObject[] TopTexts;
	}
}
