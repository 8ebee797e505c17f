/*
 * Debug popup for entering a guest account. It prefills the stored guest ID and token. On OK it
 * saves the entered pair through UserService and moves to the title action, and on cancel it
 * closes itself.
 */
using System.Collections;
using Brirezo.Core;
using UnityEngine.UI;
using Or.DI;
using Brirezo.Services;
using Brirezo.Helpers;
using UniRx;

namespace Brirezo.Views {

	public class DebugGuestIdSettingAction : Action<DebugGuestIdSettingView> {
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
			this.view.okButton.OnClickAsObservable().Subscribe(_ => OnClickOkButton());
			this.view.cancelButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
			yield break;
		}

		void OnViewAdd() {
			// The stored token is copied only together with a non-empty stored ID.
			if (!string.IsNullOrEmpty(engine.user.authenticationData.guestPlatformId)) {
				this.view.guestPlatformId.text = engine.user.authenticationData.guestPlatformId;
				this.view.guestSecureToken.text = engine.user.authenticationData.guestSecureToken;
			}
		}

		void OnClickOkButton() {
			Container.Get<UserService>().SaveGuestAccount(this.view.guestPlatformId.text, this.view.guestSecureToken.text);
			dispatcher.MoveAction<TitleAction>();
		}

		void OnClickCancelButton() {
			RemoveSelf();
		}
	}
}
