/*
 * Holds the item prefab with its layout parent, plus the header, title and buttons objects, for a
 * dedication screen.
 */
using UnityEngine;
using Brirezo.Core;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class Event2016NewYearDedicationView : Brirezo.Core.View 
	{
		public GameObject dedicationitemPrefab;
		public Transform layout;
		public PopupHeader header;
		public GameObject title;
		public GameObject buttons;
	}
}
