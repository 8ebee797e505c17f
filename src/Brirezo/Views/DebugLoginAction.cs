/*
 * Debug login popup that prefills the platform ID field from PlayerPrefs. On login it stores a
 * non-empty entry on the user and in PlayerPrefs, then closes.
 */
using Brirezo.Core;
using UnityEngine.UI;
using Or.DI;
using UnityEngine;
using UniRx;

namespace Brirezo.Views {
	public class DebugLoginAction : Action<DebugLoginView> {
		/// <summary>
		/// PlayerPrefs key under which the last entered ID is kept.
		/// </summary>
		const string STORED_KEY_TORVATRA_ID = "DebugLoginAction.torvatraId";

		void OnViewAdd() {
			this.view.loginButton.OnClickAsObservable().Subscribe(OnLogin);
			this.view.platformIdField.text = this.GetDebugLoginTorvatraId();
		}

		void OnLogin(UniRx.Unit unit) {
			string torvatraId = this.view.platformIdField.text;
			// An empty field leaves the popup open and nothing stored.
			if (!string.IsNullOrEmpty(torvatraId)) {
				this.SetDebugLoginTorvatraId(torvatraId);
				RemoveSelf();
			}
		}

		string GetDebugLoginTorvatraId() {
			string torvatraId = PlayerPrefs.GetString(STORED_KEY_TORVATRA_ID);
			// With no stored value, the field falls back to "1000".
			if (string.IsNullOrEmpty(torvatraId)) {
				torvatraId = "1000";
			}
			return torvatraId;
		}

		void SetDebugLoginTorvatraId(string torvatraId) {
			this.engine.user.debugTorvatraPlatformId = torvatraId;
			PlayerPrefs.SetString(STORED_KEY_TORVATRA_ID, torvatraId);
		}
	}
}
