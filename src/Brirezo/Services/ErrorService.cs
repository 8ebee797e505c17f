/*
 * Collects user-facing errors in a list until a caller drains it with Clear; isError stays true
 * while any are pending. RpcFailed turns a server result code into one of the named helpers, and
 * each helper registers a fixed message, some with a caption or an action type. Duplicates are
 * kept, so several failures in a row queue several errors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Types;
using Brirezo.Views;
using Or.DI;

namespace Brirezo.Services
{
	public sealed class ErrorService : MonoBehaviour, IService
	{
		#region Types

		public sealed class Error
		{
			public string code;
			public string caption;
			public string message;
			public Type action;

			public Error(string code, string caption, string message, Type action)
			{
				this.code = code;
				this.caption = caption;
				this.message = message;
				this.action = action;
			}
		}

		#endregion


		#region Properties

		List<Error> m_errors = new List<Error>();

		public bool isError { get { return 0 < m_errors.Count; } }

		#endregion
	

		#region Methods

		public void Regist(string code = null, string caption = null, string message = null, Type action = null)
		{
			m_errors.Add(new Error(code, caption, message, action));
		}

		/// <summary>
		/// Returns a snapshot array and empties the list, so each registered error is handed out
		/// once.
		/// </summary>
		public Error[] Clear()
		{
			var errors = m_errors.ToArray();
			m_errors.Clear();
			return errors;
		}

		public void RpcFailed(int code)
		{
			switch (code)
			{
			case 1001: 	SessionExpired();	break;	// セッション期限切れ
			case 3000:		PaymentFailed();	break;	// 決済エラー
			case 2000:	Maintenance();		break;	// メンテナンス状態
			case 1004:		MasterUpdated();	break;	// マスターデータが存在しない or バージョンが違う
			case 1003:		DateChanged();		break;	// 日付が変わった
			case 1002:		ClientUpdated();	break;
			// Code 200 registers nothing, while 404, 500 and any code not listed become a generic
			// network failure.
			case 200:
				break;

			// 未定義エラー

			case 404:
			case 500:
			default: NetworkFailed();
				break;
			}
		}

		public void Maintenance()
		{
			// MaintenanceAction is stored as the error's action type for whoever handles the
			// cleared errors.
			Regist(null, null, "現在メンテナンス中です\n時間を置いてからアクセスをお願いします", typeof(MaintenanceAction));
		}

		public void SessionExpired()
		{
			Regist(null, null, "セッションがタイムアウトしました\nタイトル画面に戻ります");
		}

		public void NetworkFailed()
		{
			Regist(null, null, "通信に失敗しました\nタイトル画面に戻ります");
		}

		public void ViewLoadFailed()
		{
			Regist(null, null, "通信に失敗しました\nタイトル画面に戻ります");
		}

		/// <summary>
		/// The path is only logged; the registered message is the same one used for a network
		/// failure.
		/// </summary>
		public void AssetLoadFailed(string assetPath = null)
		{
			if (!string.IsNullOrEmpty(assetPath))
			{
				Debug.Log(assetPath);
			}

			Regist(null, null, "通信に失敗しました\nタイトル画面に戻ります");
		}

		public void PaymentFailed()
		{
			Regist(null, null, "購入データの確認ができませんでした\nタイトル画面に戻ります");
		}

		public void LoginFailed()
		{
			Regist(null, null, "ログインに失敗しました\nタイトル画面に戻ります");
		}

		public void MasterUpdated()
		{
			Regist(null, null, "ゲームデータが更新されました\nタイトル画面に戻ります");
		}

		public void DateChanged()
		{
			Regist(null, null, "日付が変わりました\nタイトル画面に戻ります");
		}

		public void ClientUpdated()
		{
			string m = "新バージョンがリリースされました。\n最新版へのアップデートをお願いいたします。";
			// Starts from a generic update message and swaps in a store-specific one for the three
			// known platforms; any other platform keeps the generic text.
			switch (Container.Get<Engine>().config.general.SERVICE_PLATFORM)
			{
			case ServicePlatform.APPSTORE: m = "新バージョンがリリースされました。\nお手数ですがApp Storeより\n最新版へのアップデートをお願いいたします。"; break;
			case ServicePlatform.TORVATRA: m = "新バージョンがリリースされました。\nお手数ですがDMMゲームストアより\n最新版へのアップデートをお願いいたします。"; break;
			case ServicePlatform.GOOGLEPLAY: m = "新バージョンがリリースされました。\nお手数ですがGoogle Playストアより\n最新版へのアップデートをお願いいたします。"; break;
			}
			Regist(null, "バージョンアップ", m, typeof(ClientUpdateAction));
		}

		public void ClientIniquity()
		{
			Regist(null, null, "ゲームの起動に失敗しました");
		}

		#endregion
	}
}
