/*
 * Inspector references for the skip confirmation popup: the item icon loader, name and count
 * labels, the stone icon, and for each payment option its confirm button, a disabled object, and
 * need and have count labels.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Services;
using URand = UnityEngine.Random;
using UnityEngine;
using UnityEngine.UI;
using System;
using Brirezo.Helpers;
using UnityEngine.EventSystems;
using Or.UI;

namespace Brirezo.Views
{
	public class Event17072801SkipConfirmPopupView : Brirezo.Core.View
	{
		public ImageLazyLoader ItemIconLazyLoader;
		public Text text_ItemName;
		public Text text_timeCount;
		
		public GameObject StoneIcon;
		
		public Button closeButton;
		public Button ItemConfirm;
		public GameObject ItemConfirm_dis;
		public Text needCount_Item;
		public Text haveCount_Item;
		
		public Button StoneConfirm;
		public GameObject StoneConfirm_dis;
		public Text needCount_Stone;
		public Text haveCount_Stone;
	}
}
