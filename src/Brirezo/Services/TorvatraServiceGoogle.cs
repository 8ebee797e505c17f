/*
 * Google Play variant of the store sign-in: Authorize configures the SDK client, Login signs out
 * and then signs in, keeping the returned id as platformId, and MakeRequest forwards POSTs through
 * the client. The SDK calls return observables, so results arrive later through the subscribed
 * callbacks.
 */
using System;
using UniRx;
using System.Collections.Generic;
using Or.DI;
using Brirezo.Configs;
using Brirezo.Helpers;

namespace Brirezo.Services
{
	public class TorvatraServiceGoogle : TorvatraService
	{
		#region Properties

		private string m_platformId;
		public override string platformId { get { return m_platformId; } }

		#endregion


		#region Public methods

		/// <summary>
		/// Settings come from TORVATRA_ISDK_SETTING; sandbox mode follows olgIdModeType, and
		/// validation callbacks point at LOGIN_URI joined with MAINTENANCE_PATH.
		/// </summary>
		public override UnityEngine.Coroutine Authorize()
		{
			General g = Container.Get<ConfigService>().general;
			TorvatraIsdk d = g.TORVATRA_ISDK_SETTING;

			string uri = PathHelper.Combine(g.LOGIN_URI, g.MAINTENANCE_PATH);
			TORVATRA.Unity.OlgId.Client.Initialize(new TORVATRA.Unity.OlgId.Config()
			{
				AppId = d.appId,
				ConsumerKey = d.consumerKey,
				ConsumerSecret = d.consumerSecret,
				ClientId = d.googlePlayClientId,
				ClientSecret = d.googlePlayClientSecret,
				RedirectUrl = d.googlePlayRedirectUrl,
				IsSandbox = (d.olgIdModeType == TORVATRA.Unity.Api.TORVATRAOlgIdModeType.TORVATRAOlgIdModeTypeSandbox),
				ValidationCallbackUrl = uri,
			});

			// Setup finishes within this call, so no coroutine is returned.
			return null;
		}

		public override void Login(Action<object> onSuccess, Action onFailure, Action onCancel)
		{
			Action login = delegate()
			{
				TORVATRA.Unity.OlgId.Client.Login()
				.Subscribe((TORVATRA.Unity.OlgId.LoginResult success) =>
					{
						m_platformId = success.OlgId;
						// onSuccess receives an empty string; callers read the id from platformId.
						if (null != onSuccess) { onSuccess(string.Empty); }
					},
					(Exception failure) =>
					{
						if (null != onFailure) { onFailure(); }
					});
			};

			// Cleared first so platformId stays null until a new login succeeds; a failed logout
			// reports onFailure and skips the login.
			m_platformId = null;

			TORVATRA.Unity.OlgId.Client.Logout().Subscribe((TORVATRA.Unity.OlgId.LogoutResult success) =>
				{
					login();
				},
				(Exception failure) =>
				{
					if (null != onFailure) { onFailure(); }
				});
		}

		public override void SetWidgetVisibility(bool visibility)
		{
			
		}

		public override void MakeRequest(string url, Dictionary<string, string> post, MakeRequestResultDelegate onMakeRequestResult)
		{
			Action<int, string> onDone = delegate(int code, string data)
			{
				if (null != onMakeRequestResult) { onMakeRequestResult(new MakeRequestResult(){ code = code, data = data }); }
			};

			TORVATRA.Unity.OlgId.Client.PostMakeRequest(url, post).Subscribe((TORVATRA.Unity.OlgId.MakeRequestResult success) =>
				{
					onDone(success.StatusCode, success.Body);
				},
				(Exception failure) =>
				{
					onDone(500, failure.Message);
				});
		}

		#endregion
	}
}
