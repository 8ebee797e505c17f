/*
 * Holds the icon and name, a prefab and content parent for the names of contained items, and a
 * button and an arrow object.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class Event2016NewYearLuckybackResultView : Brirezo.Core.View 
	{
		public ImageSelector itemIcon;
		public Text itemName;
		public GameObject inItemNamePrefab;
		public Transform content;
		public Button button;
		public GameObject arrow;
	}
}
