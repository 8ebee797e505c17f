/*
 * Holds the header, icon and name, a prefab and content parent for listing the names of contained
 * items, and a button and an arrow object.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class Event2016NewYearLuckybackDetailView : Brirezo.Core.View 
	{
		public PopupHeader header;
		public ImageSelector itemIcon;
		public Text itemName;

		public GameObject inItemNamePrefab;
		public Transform content;

		public Button button;
		public GameObject arrow;
	}
}
