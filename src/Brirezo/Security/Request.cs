/*
 * Adds three fields to a request dictionary: a Unix timestamp in seconds, a random key, and a
 * nonce. The nonce is the MD5 hex of the timestamp, the key and the configured ENCRYPT_PASSWORD,
 * joined in that order. A null dictionary is replaced by a new one; otherwise the same instance is
 * filled and returned.
 */
using System;
using System.Collections;
using Brirezo.Services;
using System.Collections.Generic;

namespace Brirezo.Security
{
	/// <summary>
	/// Request用の値をつくるための処理
	/// </summary>
	public static class Request
	{
		/// <summary>
		/// タイムスタンプを返します。
		/// </summary>
		public static long GetUnixTimestamp ()
		{
			DateTime d1 = DateTime.UtcNow;
			DateTime d2 = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// The cast drops fractional seconds; for example, 1.9 seconds after the epoch gives 1.
			return (long)(d1 - d2).TotalSeconds;
		}

		/// <summary>
		/// 　ランダムな値を返します。
		/// </summary>
		public static string GetPublicKey ()
		{
			// Local time as 14 digits followed by a 32-digit hyphenless GUID, 46 characters in
			// all.
			return DateTime.Now.ToString ("yyyyMMddHHmmss") + Guid.NewGuid().ToString("N");
		}

		/// <summary>
		/// 配列に対してKaupani用のリクエストに必要な項目を追加します。
		/// </summary>
		public static Dictionary<string, object> MakeItems (Dictionary<string, object> items)
		{
			return MakeItems<Dictionary<string, object>>(items);
		}
		public static Dictionary<string, string> MakeItems (Dictionary<string, string> items)
		{
			return MakeItems<Dictionary<string, string>>(items);
		}

		/// <summary>
		/// 配列に対してKaupani用のリクエストに必要な項目を追加します。
		/// </summary>
		public static T MakeItems<T>(T items) where T : IDictionary, new() {

			// nullだったら初期化
			if(items == null)items = new T();

			//リクエスト時間
			var _timestamp = Request.GetUnixTimestamp ();
			//ランダム文字列
			var _pkey = Request.GetPublicKey ();
			//秘密鍵
			var _secretkey = ConfigService.instance.general.ENCRYPT_PASSWORD;
			//セキュアキーとランダム文字列を合わせた値
			var _nonce = Brirezo.Security.Hash.Md5hex (_timestamp + _pkey + _secretkey);

			// Overwrites any existing keys. The timestamp is stored as the same decimal text that
			// was fed into the nonce.
			items["kgtimestamp"] = _timestamp.ToString ();
			items["kgpkey"] = _pkey;
			items["kgnonce"] = _nonce;

			return items;
		}

	}
}
