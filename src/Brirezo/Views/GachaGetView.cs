/*
 * Holds what GachaGetAction drives: the LWF player, the name text it fades in, the skip-ahead
 * button and the next button it activates at frame 121.
 */
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Views;
using Brirezo.Components;
using UnityEngine;
using UnityEngine.UI;
using Or.DI;
using Or.UI;
using Or.Serialization;

namespace Brirezo.Views
{
	/// <summary>
	/// ガチャ結果ビュー
	/// </summary>
	public class GachaGetView : Brirezo.Core.View
	{
		public LWFPlayer lwfPlayer;
		public Text nameText;
		public Button button;
		public Button nextButton;
	}
}
