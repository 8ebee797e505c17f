/*
 * When the view is added, it logs in and then loads app data. After a one-second wait, login runs
 * through either the debug path or the normal path. A failed login reports its status code as an
 * RPC error and leaves the view open. A successful login calls app init, passes the result to the
 * master and user-settings services, and then removes the view.
 */
using System.Collections;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using UnityEngine;


namespace Brirezo.Views
{
	public class RegistrationLoginAction : Core.Action<RegistrationLoginView>
	{
		private void OnViewAdd()
		{
			StartCoroutine( Initialize() );
		}

		private IEnumerator Initialize()
		{
			yield return new WaitForSeconds(1.0f);
			yield return StartCoroutine( Login() );
			if( ! engine.user.isLoggedin )
			{	
				engine.error.RpcFailed( engine.user.loginStatusCode );
				yield break;
			}
			yield return StartCoroutine( AppInit() );
			RemoveSelf();
		}

		/// <summary>ログイン処理</summary>
		private IEnumerator Login()
		{
			if( engine.config.general.IS_DEBUG_LOGIN )
			{
				engine.user.SetWorld( null );
				yield return engine.user.DebugLogin( engine.user.torvatraPlatformId );
			}
			else
			{
				UserService.Response res = engine.user.ObtainResponse();
				yield return engine.user.Login( res );
			}
		}

		/// <summary>マスタ、ユーザ設定などを取得する</summary>
		private IEnumerator AppInit()
		{
			RpcService.Response res = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait( General.AppInit(), res );

			MasterService master = Or.DI.Container.Get<MasterService>(null) as MasterService;
			UserSettingsService setting = Or.DI.Container.Get<UserSettingsService>(null) as UserSettingsService;
			master.SetAppInit( (JsonDictionary)res.result );
			// The settings come from the "user_settings" entry of the same app-init result given
			// to the master service.
			setting.Load( (JsonDictionary)res.result["user_settings"] );
		}
	}
}
