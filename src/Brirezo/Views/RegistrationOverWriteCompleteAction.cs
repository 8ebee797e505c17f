/*
 * A popup whose only behaviour is raising OnDecide when its confirmation button is clicked. It
 * never removes itself, so closing is left to the subscriber.
 */
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Or.DI;
using UniRx;
using UnityEngine;

namespace Brirezo.Views
{
	/// <summary>
	/// 使用方法
	/// 1、var createdView = dispatcher.AddPopupAction<~~~~>() の戻り値型を変数で受け取る(createdView)
	/// 2、createdView.OnDecide += Method でボタンクリック時の処理をいれる...
	/// </summary>
	public class RegistrationOverWriteCompleteAction : Core.Action<RegistrationOverWriteCompleteView>
	{
		public event System.Action OnDecide;

		public class Args : ActionArgs
		{
		}

		private void OnViewAdd ()
		{
			view.confirmationButton.OnClickAsObservable ().Subscribe (_ => {
				OnClickDecideButton ();
			});
		}
		protected virtual void OnClickDecideButton ()
		{
			// OnDecide needs a subscriber before any click, since invoking a null event throws.
			OnDecide ();
		}
	}
}
