/*
 * Popup that loads the guide text for update id 1 to 3 from an asset bundle and shows it in the
 * matching slot. The id arrives through Args, and the close button removes the popup.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using Or.UI;
using Brirezo.Core;
using Brirezo.Views;

namespace Brirezo.Views
{
	public class Event16083101UpdatePopupAction : Brirezo.Core.Action<Event16083101UpdatePopupView> {
		private Args m_args;		// 引数

		private int m_updateid;
		private string m_text = string.Empty;

		protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData) {
			
			this.m_args = eventData.args as Event16083101UpdatePopupAction.Args;
			
			if (null != this.m_args) {
				m_updateid = this.m_args.update_id;
				// Waits for the load so that m_text holds the asset's text before the slot is
				// filled.
				yield return StartCoroutine(gettext());

				// Ids outside 1 to 3 show nothing. For example, id 2 fills TextObj[1] and
				// Texts[1].
				if(m_updateid>=1 && m_updateid<=3){
					this.view.TextObj[m_updateid-1].SetActive(true);
					this.view.Texts[m_updateid-1].text = m_text;
				}
			}
			
			//画面を消す
			view.header.closeButton.OnClickAsObservable ().Subscribe (_ => this.OnClose ());
		}

		/// <summary>
		/// 画面を閉じる
		/// </summary>
		private void OnClose() {
			RemoveSelf ();
		}

		private System.Collections.IEnumerator gettext(){
			string uri = "EventImages/16083101Text/guide" + m_updateid + ".txt";

			var req = new Brirezo.Services.ParallelRequest();
			req.LoadBundleAssetAsync<TextAsset>(uri, delegate (string path, TextAsset asset) {
				m_text = asset.text;
				});
			yield return req.RequestWait();
		}

		public class Args : ActionArgs {
			public readonly int update_id;
			
			public Args(int _update_id) {
				this.update_id = _update_id;
			}
		}
	}
}
