/*
 * Runs an event screen. On load it picks a background for the platform and wires buttons for the
 * quest, three update popups, home and a vote web page. Every button except vote goes through
 * BTResetInit, which lets one click through and ignores the rest until the BTReset coroutine has
 * run about 0.3 seconds.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.Events;

using UniRx;

using Or.DI;
using Or.UI;

using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Models;
using DI = Or.DI;

namespace Brirezo.Views
{
	public class Event16083101Action : Brirezo.Core.Action<Event16083101View> {
		private bool m_isIOS = false;
		private bool isClickBT = false;
		
#region Load
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			Resources.UnloadUnusedAssets();
			
			DI.Container.Get<SoundService>().Bgm.PlayMypageBGM();

			if (engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.APPSTORE) {
				m_isIOS = true;
			}

			if(m_isIOS){
				// bgImages needs two entries: index 1 for APPSTORE and index 0 for other
				// platforms.
				this.view.bgImage.sprite = this.view.bgImages[1];
			}
			else{
				this.view.bgImage.sprite = this.view.bgImages[0];
			}

			SetListener();
			yield break;
		}

		private void SetListener(){
			//クエストへ
			this.view.QuestButton.onClick.AddListener (OnClickQuestButton);

			//update button
			this.view.update1Button.onClick.AddListener (OnclickUpdate1);
			this.view.update2Button.onClick.AddListener (OnclickUpdate2);
			this.view.update3Button.onClick.AddListener (OnclickUpdate3);

			// ヘッダー部ホームボタン
			this.view.header.homeButton.onClick.AddListener (this.OnClickHomeButton);
			// The vote page URL carries the current user and session ids as query parameters. This
			// button does not go through BTResetInit.
			this.view.VoteButton.OnClickAsObservable().Subscribe (_ => 
				{
				var url = GetWebViewUrl(string.Format("/vote?user_id={0}&session_id={1}", engine.user.userId, engine.user.sessionId));
				DI.Container.Get<WebViewService>().Open(url);
				});
		}

		private string GetWebViewUrl(string endpoint) {
			// PathHelper joins the app URI, the platform path, the web view path and the endpoint,
			// in that order.
			string url = PathHelper.Combine(engine.config.general.APP_URI, engine.config.general.SERVICE_PLATFORM_PATH, engine.config.general.WEBVIEW_PATH, endpoint);
			return url;
		}

		private void OnclickUpdate1(){
			if(BTResetInit()){
				AddUpdatePopup(1);
			}
		}

		private void OnclickUpdate2(){
			if(BTResetInit()){
				AddUpdatePopup(2);
			}
		}

		private void OnclickUpdate3(){
			if(BTResetInit()){
				AddUpdatePopup(3);
			}
		}

		/// <summary>
		/// The id chooses which of the three guide texts the popup loads and shows.
		/// </summary>
		private void AddUpdatePopup(int _id){
			Event16083101UpdatePopupAction.Args actionArgs = new Event16083101UpdatePopupAction.Args(_id);
			dispatcher.AddPopupAction<Event16083101UpdatePopupAction>(actionArgs);
		}
		
		// ヘッダーのホームボタンが押されたら
		private void OnClickHomeButton() {
			if(BTResetInit()){
				dispatcher.MoveAction<MypageAction>();
			}
		}

		/// <summary>
		/// Returns true and starts the timer only when no click is pending. The coroutine is
		/// started by name so that BTResetFinalize can stop it by the same name.
		/// </summary>
		private bool BTResetInit() {
			if (!this.isClickBT) {
				this.isClickBT = true;
				StopCoroutine ("BTReset");
				StartCoroutine ("BTReset");
				return true;
			}
			return false;
		}
		
		private IEnumerator BTReset(){
			float timer = 0.0f;
			bool isTimer = true;
			
			// timer adds up frame deltas, so the lock ends on the first frame at or past 0.3
			// seconds, and BTResetFinalize then clears isClickBT.
			while (isTimer) {
				timer += Time.deltaTime;
				
				if (timer >= 0.3f) {
					timer = 0.0f;
					isTimer = false;
				}
				
				yield return null;
			}
			BTResetFinalize ();
		}
		
		private void BTResetFinalize()
		{
			StopCoroutine ("BTReset");
			this.isClickBT = false;
		}
		
		// クエストボタン押した
		public void OnClickQuestButton()
		{
			if(BTResetInit()){
				engine.userSettings.lastQuestMode = "quest";
				engine.userSettings.currentQuestTab = "special";
				dispatcher.MoveAction<QuestAction>(new QuestAction.Args(true));
			}
		}
#endregion
	}
}
