/*
 * Shows a chosen guest name for confirmation; the name and the inspection text id arrive through
 * Args when the view loads. Request opens a loading overlay and sends the set-guest-name RPC,
 * whose callback closes the overlay and removes the popup. Cancel removes it directly.
 */
using System.Collections;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class RegistrationNameConfirmationAction : Core.Action<RegistrationNameConfirmationView>
	{
		private string m_guestName;
		private string m_textId;

		protected override IEnumerator OnViewLoad(Core.ViewLoadEvent eventData)
		{
			// Args must be this class's Args; any other args makes the cast null, and the next
			// line then throws.
			Args args = eventData.args as Args;

			view.userName.text = m_guestName = args.guestName;
			m_textId = args.textId;

			yield break;
		}

		private void OnViewAdd()
		{
			view.header.rightButton.OnClickAsObservable().Subscribe( _ => { OnCancel(); } );
			view.cancelButton.OnClickAsObservable().Subscribe( _ => { OnCancel(); } );
			view.requestButton.OnClickAsObservable().Subscribe( _ => { OnRequest(); } );
		}

		private void OnCancel()
		{
			RemoveSelf();
		}

		private void OnRequest()
		{
			//ローディング開始
			ModalService modalService = Container.Get<ModalService>() as ModalService;
			modalService.OpenLoading();

			// The result argument is not inspected, so the popup closes the same way whatever the
			// response.
			engine.rpc.Call( User.SetGuestName(m_guestName,m_textId), ( r ) =>
				{
					//ローディング終了
					ModalService m = Container.Get<ModalService>() as ModalService;
					m.CloseLoading(false);

					RemoveSelf();
				});
		}

		public class Args : ActionArgs
		{
			public string guestName;
			public string textId;

			public Args( string guestName , string textId )
			{
				this.guestName = guestName;
				this.textId = textId;
			}
		}
	}
}
