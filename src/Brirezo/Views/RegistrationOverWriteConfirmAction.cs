/*
 * A popup that forwards its cancel and confirmation clicks to the OnCancel and OnDecide events. It
 * never removes itself, so the subscriber decides what follows.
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
	public class RegistrationOverWriteConfirmAction : Core.Action<RegistrationOverWriteConfirmView>
	{
		public event System.Action OnDecide;
		public event System.Action OnCancel;

		public class Args : ActionArgs
		{
		}

		private void OnViewAdd ()
		{
			view.cancelButton.OnClickAsObservable ().Subscribe (_ => {
				OnClickCancelButton ();
			});
			view.confirmationButton.OnClickAsObservable ().Subscribe (_ => {
				OnClickDecideButton ();
			});
		}
		/// <summary>
		/// Virtual, so a subclass may override it. Each event needs a subscriber before its button
		/// is clicked, since invoking a null event throws.
		/// </summary>
		protected virtual void OnClickCancelButton ()
		{
			OnCancel ();
		}
		protected virtual void OnClickDecideButton ()
		{
			OnDecide ();
		}
	}
}
