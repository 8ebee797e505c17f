/*
 * LogPush receives string callbacks for a custom field, a device token and a token error, and
 * stores each result in static state. Token and error listeners registered after their result has
 * arrived are called at once with the stored value; earlier listeners are queued and run when the
 * result arrives. A shared lock keeps registration and delivery from interleaving. The static
 * SetTag, DeleteTag and date methods forward to a Java class through AndroidJavaClass.
 */
using UnityEngine;
using System;

public class LogPush : MonoBehaviour {
	// ユーザごとの情報を付与したい場合に使用
	// 例） 課金状態が3段階で、セグメント比較出来るように設定したい
	public static bool IsInitCustomField { get; private set;}
	
	[Obsolete("Use IsInitCustomField")]
	public static bool IsInitCustomeField{
		get {
			return IsInitCustomField;
		}
	}
	
	// カスタムフィールド取得
	public static string CustomField { get; private set;}

	[Obsolete("Use CustomField")]
	public static string CustomeField{
		get {
			return CustomField;
		}
	}

	/// <summary>
	/// This is invoked on each ReceiveCustomField. Unlike the token listeners, a subscriber added
	/// later does not get the stored value.
	/// </summary>
	public static Action<string> OnCustomField;

	// return static value.
	// This method was obsolete.
	// Because this return will probavaly null.
	[Obsolete("Use AddOnGetDeviceTokenListener.")]
	public static string GetDeviceToken(){
		return deviceToken;
	}
	
	static object lock1 = new object();

	static string deviceToken = null;
	
	static bool receiveDeviceTokenHasAlreadyBeenCalled = false;
	
	static Action<string> OnGetDeviceToken = null;

	public static void AddOnGetDeviceTokenListener(Action<string> f){
		lock (lock1){
			// Checking the flag and registering under the same lock as ReceiveDeviceToken means
			// the listener is never skipped and never run twice for one delivery.
			if (receiveDeviceTokenHasAlreadyBeenCalled) {
				f (deviceToken);
			} else {
				// Queued handlers are never removed, so a second ReceiveDeviceToken calls them all
				// again.
				OnGetDeviceToken += (s) => {
					f (s);
				};
			}
		}
	}

	static string deviceTokenError = null;
	
	static bool deviceTokenErrorHasAlreadyBeenCalled = false;
	
	static Action<string> OnGetDeviceTokenError = null;
	
	public static void AddOnDeviceTokenErrorListener(Action<string> f){
		lock (lock1){
			if (deviceTokenErrorHasAlreadyBeenCalled) {
				f (deviceTokenError);
			} else {
				OnGetDeviceTokenError += (s) => {
					f (s);
				};
			}
		}
	}
	

	 //jarを呼び出すためのAndroidJavaClassのインスタンス。
	static AndroidJavaClass jc;
 
	// jarのクラスへの参照を取得
	static AndroidJavaClass Android{
		get{
			if(jc == null){
				// The Java class reference is created lazily on the first tag call and then
				// reused.
				jc = new AndroidJavaClass("net.logbk.logpushlib.UnityActivity");
			}
			return jc;
		}
	}
 
	public void ReceiveCustomField(string json){
		if(Debug.isDebugBuild){
			Debug.Log("ReceiveCustomField json : " + json);
		}

		IsInitCustomField = true;
		
		// Null or empty json becomes string.Empty, so CustomField and subscribers never see null
		// after this runs.
		CustomField = string.IsNullOrEmpty(json)? string.Empty : json;
		if(OnCustomField != null){
			OnCustomField (CustomField);
		}
	}

	// 端末識別トークン受け取りメソッド
	public void ReceiveDeviceToken(string token){
		lock (lock1) {
			if (Debug.isDebugBuild) {
				Debug.Log ("ReceiveDeviceToken : " + token);
			}

			// After this flag is set, new listeners are called directly with this token instead of
			// being queued.
			receiveDeviceTokenHasAlreadyBeenCalled = true;
			deviceToken = token;
			if (OnGetDeviceToken != null) {
				OnGetDeviceToken (deviceToken);
			}
		}
	}

	// 端末識別トークン受け取りメソッド
	// Obsolete
	[Obsolete("This method is obsoleted.")]
	public void DeviceToken(string token){
		if(Debug.isDebugBuild){
			Debug.Log ("DeviceToken token : " + token);
		}

		// Only the stored token changes. The flag is not set and no listener is called.
		deviceToken = token;
	}
	
	public void DeviceTokenError(string error){
		lock (lock1) {
			if (Debug.isDebugBuild) {
				Debug.Log ("DeviceTokenError : " + error);
			}
			
			deviceTokenErrorHasAlreadyBeenCalled = true;
			deviceTokenError = error;
			if (OnGetDeviceTokenError != null) {
				OnGetDeviceTokenError (deviceTokenError);
			}
		}
	}
	
	// キーを設定
	public static void SetTag(string key, string value = null){
		// Null or empty values are sent as an empty string.
		if (string.IsNullOrEmpty (value)) {
			value = string.Empty;
		}
		Android.CallStatic("SetTag", key, value);
	}
 
	// int型の変数をセットする
	public static void SetTag(string key, int value){
		Android.CallStatic("SetTag", key, value.ToString());
	}
 
	// double型の変数をセットする
	public static void SetTag(string key, double value){
		// double.ToString uses the current culture, so 1.5 may be sent as "1,5".
		Android.CallStatic("SetTag", key, value.ToString());
	}
 
	// 日付型
	public static void SetTagWithCurrentTime(string key){
		Android.CallStatic("SetTagWithCurrentTime", key);
	}
 
	// 日付型
	public static void SetTagWithDate(string key, double secondsSince1970){
		// The seconds are passed as a double, not converted to a string as in SetTag.
		Android.CallStatic("SetTagWithDate", key, secondsSince1970);
	}
 
	// タグの削除
	public static void DeleteTag(string key){
		Android.CallStatic("DeleteTag", key);
	}
 
	// バッジをリセットする
	public static void BadgeReset(){
		// On Android, Do nothing.
	}
}
