/*
 * Holds the header, item icon selector and name, the needed and held counts with their title, a
 * caution object, and two separate order buttons for a confirmation screen.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class Event2016NewYearLuckybackConfirmView : Brirezo.Core.View 
	{
		public PopupHeader header;
		public ImageSelector itemIcon;
		public Text itemName;
		public Text needCount;
		public Text haveCount;
		public Text haveTitle;
		public GameObject caution;
		public Button itemOrderButton;
		public Button spOrderButton;
	}
}
