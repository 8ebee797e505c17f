/*
 * Loads the territory background sprite from an asset bundle and assigns it to the attached Image.
 * LoadWait returns the Coroutine so a caller can yield until the sprite is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Services;
using Brirezo.Models;
using Or.Serialization;

namespace Brirezo.Components
{
	[RequireComponent(typeof(UnityEngine.UI.Image))]
	public class TerritoryBackground : MonoBehaviour
	{
		#region private

		private UnityEngine.UI.Image m_image;

		#endregion private

		#region accessor

		private UnityEngine.UI.Image image
		{
			get
			{
				return this.m_image != null
					? this.m_image : this.m_image = GetComponent<UnityEngine.UI.Image>();
			}
		}

		#endregion accessor

		#region public method

		/// <summary>
		/// Needs an active GameObject, since it starts a coroutine on this component.
		/// </summary>
		public Coroutine LoadWait(JsonCollection _looks = null) 
		{
			return StartCoroutine(InnerLoad(_looks));
		}

		#endregion public method
		#region private method

		private IEnumerator InnerLoad(JsonCollection _looks = null) 
		{
			// ユーザーステータスの取得
			var status = Or.DI.Container.Get<UserService>().status;
			// 見た目データがあった場合に差し替え背景があるかチェック、ない場合はデフォルト
			var eventLooks = _looks;
			var key = "bg_territory";
			if(eventLooks != null) 
			{
				// 差し替え背景があるかチェック
				var row = (JsonDictionary)eventLooks?.Find(i => (string)i["object_name"] == "backgroundImage");
				// A looks entry whose object_name is backgroundImage swaps its replacement_name
				// into the key.
				if(row != null)
				{
					// 差し替え背景がある場合
					key = $"bg_territory_{row["replacement_name"]}";
				}
			}
			// ファイル名を生成
			var filename = $"{key}_{status.looksLevel:00}";

			// URIを生成
			var uri = $"TerritoryBackground/{filename}/{filename}.png";

			// アセットバンドル読み込み
			var req = new Brirezo.Services.ParallelRequest();
			// With looksLevel 3 and no replacement, the uri is
			// TerritoryBackground/bg_territory_03/bg_territory_03.png, and the bundle requested is
			// everything before the last slash, TerritoryBackground/bg_territory_03.
			req.LoadBundleAsync(uri.Substring(0, uri.LastIndexOf("/")));
			
			// 読み込み待機
			yield return req.RequestWait();
			
			// 画像のロード
			var loader = Or.DI.Container.Get<AssetLoadService>();

			// スプライト読み込み
			image.sprite = loader.LoadBundleAsset<Sprite>(uri);
		}

		#endregion private method
	}
}
