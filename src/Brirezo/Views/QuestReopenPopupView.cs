/*
 * Holds the reopen popup's yes and no buttons plus the two texts the action swaps for large-boss
 * challengers.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Extensions;

namespace Brirezo.Views
{
	/// <summary>
	///   クエストリオープンポップアップ.
	/// </summary>
	public class QuestReopenPopupView : Brirezo.Core.View
	{
		#region Public  Fields
		
		public Button yesButton;

		public Button noButton;

		public GameObject battleText;

		public GameObject bossText;
		#endregion
	}
}
