/*
 * Wraps the Adjust SDK for a Unity component. Start configures and starts the SDK once, except in
 * the editor or when no service platform is set; in those cases it destroys a development object
 * and leaves tracking off. The m_isStart flag gates every public tracking method, so events are
 * dropped until Start has succeeded. A purchase maps its product ID to a per-store event token,
 * picked from static dictionaries by the engine's configured platform, and a JPY revenue event is
 * sent only when a token is found, the ID is non-empty and the price is positive.
 */
using System.Collections.Generic;
using UnityEngine;
using com.adjust.sdk;

namespace Brirezo.Services {
	/*
	 * Adjust
	 */
	public class AdjustService : MonoBehaviour,Core.IService {
		//トラッキング用EventToken
		static Dictionary<string,string> eventTokenIos;//iOS
		/// <summary>
		/// Both dictionaries use the same product IDs as keys; a product missing from the current
		/// platform's dictionary produces no revenue event.
		/// </summary>
		static Dictionary<string,string> eventTokenGooglePlay;//GooglePlay

		[SerializeField] GameObject			m_adjustObj;//開発用
		/// <summary>
		/// Becomes true only after Adjust.start; it stays false in the editor or with platform
		/// NONE, so every tracking method returns early.
		/// </summary>
		bool								m_isStart = false;
		[SerializeField] bool				isProduction = false;//true:Production false:Sandbox

		//購入アイテムID/目標達成時のTrackingEventトークンのdictionaryを初期化
		//動的にイベントのトークンを生成するのも可能だが、その分JSONの設定が必要かつ要素が多いので
		//なるべくまとめて別の配列かJSONなどのデータ領域に置くべし
		static AdjustService() {
			//iOS用
			eventTokenIos = new Dictionary<string, string> {
				{"jp.co.override.games.brirezo.stone1001", "IOS_EVENT_TOKEN_1001"},
				{"jp.co.override.games.brirezo.stone1002", "IOS_EVENT_TOKEN_1002"},
                {"jp.co.override.games.brirezo.stone1003", "IOS_EVENT_TOKEN_1003"},
                {"jp.co.override.games.brirezo.stone1004", "IOS_EVENT_TOKEN_1004"},
                {"jp.co.override.games.brirezo.stone1005", "IOS_EVENT_TOKEN_1005"},
                {"jp.co.override.games.brirezo.stone1006", "IOS_EVENT_TOKEN_1006"},
			};
			//GooglePlay用
			eventTokenGooglePlay = new Dictionary<string, string> {
				{"jp.co.override.games.brirezo.stone1001", "GOOGLEPLAY_EVENT_TOKEN_1001"},
				{"jp.co.override.games.brirezo.stone1002", "GOOGLEPLAY_EVENT_TOKEN_1002"},
                {"jp.co.override.games.brirezo.stone1003", "GOOGLEPLAY_EVENT_TOKEN_1003"},
                {"jp.co.override.games.brirezo.stone1004", "GOOGLEPLAY_EVENT_TOKEN_1004"},
                {"jp.co.override.games.brirezo.stone1005", "GOOGLEPLAY_EVENT_TOKEN_1005"},
                {"jp.co.override.games.brirezo.stone1006", "GOOGLEPLAY_EVENT_TOKEN_1006"},
			};
		}
		/*
		 * インストール時起動や初期化の際などに開始
		 */
		public void Start() {
			var engine = Or.DI.Container.Get<Brirezo.Core.Engine>();		

			//開発時用オブジェクトを破壊
			if(Application.isEditor || engine.config.general.SERVICE_PLATFORM == Types.ServicePlatform.NONE) { 
				// Returning here also leaves m_isStart false, which disables all later tracking.
				Destroy(m_adjustObj);
				return;
			}
			// すでに初期化済みの場合実行しない
			if (m_isStart) {
				return;
			}

			// Application Tokenを指定します。
			// YOUR_APP_TOKENを箇所には自分のアプリのTokenを入れてください。
			AdjustEnvironment environment = isProduction ? AdjustEnvironment.Production : AdjustEnvironment.Sandbox;
			// The environment depends on the serialized isProduction flag, so a scene left at the
			// default sends events to Sandbox.
			AdjustConfig config = new AdjustConfig("YOUR_APP_TOKEN", environment);

			config.setLogLevel(AdjustLogLevel.Info);
			config.setAttributionChangedDelegate(attributionChangedDelegate, "Adjust");

			// SDKを起動します。
			Adjust.start(config);

			// Setting this after Adjust.start means a second Start call skips reconfiguring the
			// SDK.
			m_isStart = true;
		}
		//Adjustデリゲート
		public void attributionChangedDelegate(AdjustAttribution attribution) 
		{ 
		}
		//タイトルスタート時
		public void Event_TitleStartTest() {
			if (!m_isStart) {
				return;
			}
			//イベントトラッキング登録用：タイトルスタート（AdjustトークンはAdjustの管理サイトから取得して入力）
			AdjustEvent adjustEvent = new AdjustEvent ("TITLE_START_EVENT_TOKEN"); 

			Adjust.trackEvent (adjustEvent);
		}
		/*
		 * 購入時の処理
		 */
		public void Event_TrackPurchase(double _price, string _productID) 
		{
			if (!m_isStart) {
				return;
			}
			TrackPurchase_Items(_price, _productID);
		}
		/*
		 * 全石購入
		 */
		void TrackPurchase_All(double _price = 0, string _productID = "") 
		{
			string _eventToken = string.Empty;

            _eventToken = "PURCHASE_ALL_EVENT_TOKEN";

            // The token here is a fixed literal, so in practice the check only requires a
            // non-empty product ID and a positive price.
            if (_eventToken != string.Empty && _productID != string.Empty && _price > 0) 
			{
				AdjustEvent adjustEvent = new AdjustEvent (_eventToken); 
				adjustEvent.setRevenue (_price, "JPY");
				Adjust.trackEvent (adjustEvent);
			}
		}
		/*
		 * 石パック購入
		 */
		void TrackPurchase_Items(double _price = 0, string _productID = "") 
		{
			var _eventToken = GetEventToken(_productID);

			// An empty token means the product is unmapped or the platform is neither APPSTORE nor
			// GOOGLEPLAY. For example, price 120 with a mapped ID on GOOGLEPLAY sends a revenue of
			// 120 JPY.
			if (_eventToken != string.Empty && _productID != string.Empty && _price > 0) 
			{
				AdjustEvent adjustEvent = new AdjustEvent (_eventToken); 
				adjustEvent.setRevenue (_price, "JPY");
				Adjust.trackEvent (adjustEvent);
			}
		}
		/*
		 * EventTokenをdictionaryデータから取得して返す
		 */
		static string GetEventToken(string _productID) 
		{
			var token = string.Empty;
			// The method is static, so it resolves the engine from the container on every call
			// instead of from instance state.
			var engine = Or.DI.Container.Get<Brirezo.Core.Engine> ();

			// Any other platform value matches no case and returns the empty string.
			switch (engine.config.general.SERVICE_PLATFORM) 
			{
			case Brirezo.Types.ServicePlatform.APPSTORE:
				if (eventTokenIos.ContainsKey (_productID)) 
					token = eventTokenIos [_productID];
				break;
			case Brirezo.Types.ServicePlatform.GOOGLEPLAY:
				if (eventTokenGooglePlay.ContainsKey (_productID)) 
					token = eventTokenGooglePlay [_productID];
				break;
			}
			return token;
		}
	}
}
