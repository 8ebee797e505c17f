/*
 * Opens a how-to popup for an event directory id. OnViewLoad searches only the sprite cache,
 * trying howto as JPG and then PNG. If both miss, it tries a platform variant, howto_ios on the
 * App Store and howto_and otherwise, again as JPG and then PNG. The first hit is shown at its
 * texture's pixel size. Closing removes the popup and returns a Result carrying the isFirstAccess
 * flag it was opened with.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using UniRx;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Models;
using Brirezo.Queries;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.DI;
using DI = Or.DI;

namespace Brirezo.Views {
	public class HowToPopupAction : Brirezo.Core.Action<HowToPopupView> {
		// 引数とリザルトの定義定義
		public class Args : ActionArgs {
			public readonly bool isFirstAccess; // カード解放ポップアップから開かれるか
			public readonly int dir;
			public Args(bool isFirstAccess, int _dir) {
					this.isFirstAccess = isFirstAccess;
					dir = _dir;
			}
		}
		public class Result : ActionResult {
			// カード解放ポップアップから開かれるか
			public bool isFirstAccess;

			public Result(bool isFirstAccess) {
				this.isFirstAccess = isFirstAccess;
			}
		}

		// Member
		Args m_args;
		bool m_isFirstAccess;
		int dirID;

		// ビューのロードが開始されたとき
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
			// The as-cast gives null for any other args type, and the next line reads from it, so
			// callers must pass HowToPopupAction.Args.
			m_args = eventData.args as Args;

			m_isFirstAccess = m_args.isFirstAccess;
			
			dirID = m_args.dir;
			// howto画像を取得する
			string howtopath = ImageHelper.GetEventImagePath( dirID, "howto", ImageHelper.EventImageTypes.JPG );
			// キャッシュから引っ張る
			Sprite cacheHowtospr = DI.Container.Get<SpriteCacheService>().getEventImageCache(howtopath);
			// Each fallback runs only if every earlier lookup missed. No image is loaded here, so
			// a sprite shows only if it was already cached.
			if (cacheHowtospr == null) {
				howtopath = ImageHelper.GetEventImagePath( dirID, "howto", ImageHelper.EventImageTypes.PNG );
				cacheHowtospr = DI.Container.Get<SpriteCacheService>().getEventImageCache(howtopath);
				if (cacheHowtospr == null) {
					// プラットフォーム別
					if (engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.APPSTORE){
						howtopath = ImageHelper.GetEventImagePath( dirID, "howto_ios", ImageHelper.EventImageTypes.JPG );
						cacheHowtospr = DI.Container.Get<SpriteCacheService>().getEventImageCache(howtopath);
						if (cacheHowtospr == null) {
							howtopath = ImageHelper.GetEventImagePath( dirID, "howto_ios", ImageHelper.EventImageTypes.PNG );
							cacheHowtospr = DI.Container.Get<SpriteCacheService>().getEventImageCache(howtopath);
						}
					}
					else{
						howtopath = ImageHelper.GetEventImagePath( dirID, "howto_and", ImageHelper.EventImageTypes.JPG );
						cacheHowtospr = DI.Container.Get<SpriteCacheService>().getEventImageCache(howtopath);
						if (cacheHowtospr == null) {
							howtopath = ImageHelper.GetEventImagePath( dirID, "howto_and", ImageHelper.EventImageTypes.PNG );
							cacheHowtospr = DI.Container.Get<SpriteCacheService>().getEventImageCache(howtopath);
						}
					}
				}
			}

			// View側へ参照を渡す
			view.howToImage.sprite = cacheHowtospr;

			// When a sprite was found, the loop ends on its first pass after sizing the rect to
			// the texture, so a 640x960 texture gives a 640x960 sizeDelta. It still yields one
			// frame first.
			bool isLoading = cacheHowtospr != null;
			// If every lookup missed, the sprite stays null and the wait is skipped so the close
			// button is still wired.
			while(isLoading){
				if (view.howToImage.sprite != null) {
					isLoading = false;
					view.howToImage.rectTransform.sizeDelta = new Vector2(view.howToImage.sprite.texture.width, view.howToImage.sprite.texture.height);
				}
				// 画像が設定されるまで待機
				yield return null;
			}

			// 閉じるボタン
			view.header.closeButton.OnClickAsObservable().Subscribe(
				_ => {
					OnClose();
				}
			);
			yield break;
		}

		/// <summary>
		/// Passes the opening flag back unchanged in the Result.
		/// </summary>
		private void OnClose () {
				RemoveSelf(new Result(m_isFirstAccess));
		}
	}

	public class HowToPopupView : Brirezo.Core.View {
		public Image howToImage;
		public PopupHeader header;
	}
}
