using System.Collections;
using Brirezo.Core;
using Brirezo.Services;
using UnityEngine.UI;
using Or.Serialization;
using UniRx;

namespace Brirezo.Views {

	public class DebugLinkageAction : Action<DebugLinkageView> {
		void OnViewAdd() {
			string displayText = string.Format("TORVATRA Platform ID: {0}\nGuest Platform ID: {1}", this.engine.user.torvatraPlatformId, this.engine.user.guestPlatformId);
			this.view.requestText.text = displayText;

			this.view.linkageButton.OnClickAsObservable().Subscribe(_ => StartCoroutine(SetGuestLinkage()));
			this.view.closeButton.OnClickAsObservable().Subscribe(_ => RemoveSelf());
		}

		// Applies the guest linkage and, once the server has answered, shows the "result"
		// value. A null result or one without that key shows "NG".
		IEnumerator SetGuestLinkage() {
			UserService.Response response = this.engine.user.ObtainResponse();
			yield return this.engine.user.SetGuestLinkage(response);
			var result = (JsonDictionary)response.result;
			if (result == null || !result.ContainsKey("result")) {
				// 成功したのにレスポンスに文字列がないのは有り得ないので、お尻拭き予防線
				this.view.resultText.text = "NG";
			} else {
				this.view.resultText.text = result["result"].ToString();
			}

		}
	}
}
