/*
 * Shows the user's current card count against the maximum and wires close to remove the popup,
 * compose to move to ComposeAction and layoff to move to AllUnitAction.
 */
using System.Collections;
using Brirezo.Core;
using Brirezo.Types;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	/// <summary>
	/// ガチャ エラー 補充可能数超え アクション
	/// </summary>
	public class GachaErrorFullEmployeeAction : Action<GachaErrorFullEmployeeView>
	{
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			view.closeButton.onClick.AddListener(RemoveSelf);
			view.composeButton.onClick.AddListener(OnCompose);
			view.layoffButton.onClick.AddListener(OnLayoff);

			view.quantity.number = engine.user.status.cardCount;
			view.maxQuantity.number = engine.user.status.maxCardCount;

			yield break;
		}

		private void OnCompose()
		{
			dispatcher.MoveAction<ComposeAction>();
		}

		private void OnLayoff()
		{
			dispatcher.MoveAction<AllUnitAction>();
		}

		private void OnViewAdd()
		{
		}

		private void OnViewRemove()
		{
		}
	}
}
