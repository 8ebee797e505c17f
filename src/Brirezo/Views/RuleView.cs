/*
 * Holds the header and the four text fields that RuleAction fills, one per rule text.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class RuleView : Brirezo.Core.View
	{
		public PopupHeader header;
		public Text text;
		public Text text1;
		public Text text2;
		public Text text3;
	}
}
