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

			// Applies the guest linkage from the user's stored response and shows the "result"
			// value. A null result or one without that key shows "NG".
			this.view.linkageButton.OnClickAsObservable().Subscribe(_ => {
				UserService.Response response = this.engine.user.ObtainResponse();
				this.engine.user.SetGuestLinkage(response);
				var result = (JsonDictionary)response.result;
				if (result == null || !result.ContainsKey("result")) {
					// 成功したのにレスポンスに文字列がないのは有り得ないので、お尻拭き予防線
					this.view.resultText.text = "NG";
				} else {
					this.view.resultText.text = result["result"].ToString();
				}

			});
			this.view.closeButton.OnClickAsObservable().Subscribe(_ => RemoveSelf());
		}
	}
}
