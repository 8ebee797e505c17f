/*
 * Holds the Inspector-set references for the costume change popup: header, caution, equipment icon
 * and name, look and change buttons, the unit prefab and the job-rank slots.
 */
using System.Collections.Generic;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Views.AllUnit;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class AllUnitCostumeChangeView : Brirezo.Core.View
	{
		public PopupHeader header;
		public GameObject caution;
		public ImageLazyLoader equipIcon;
		public Text equipName;
		public Button lookChangeButton;
		public Button ChangeBUtton;
		public AllUnitCostumeUnit unitPrefab;
		public List<AllUnit3DChara> characterList = new List<AllUnit3DChara>();
	}
}
