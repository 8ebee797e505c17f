/*
 * Offers the public login API as static calls over the native plugin. Initialize must run once
 * before any other call, and NativePlugin throws until it has. Login chains native steps,
 * recovering from an existing login and from a missing profile before it reads the id.
 * PostMakeRequest sends a two-legged OAuth request for a logged-in user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TORVATRA.Unity.OlgId
{
	using Net;
	using UniRx;

	public static class Client
	{
		static Config config;

		public static Config Config
		{
			get { return config; }
		}

		static bool initialized = false;

		public static void Initialize(Config config)
		{
			// A second call keeps the first config and only logs a warning.
			if (initialized)
			{
				Debug.LogWarning(typeof(Client).FullName + " has been already initialized");
				return;
			}

			// An empty Environment defaults to Production, which is "prod".
			if (string.IsNullOrEmpty(config.Environment))
			{
				config.Environment = Environment.Production;
			}

			AndroidPlugin.Initialize(config);
			Client.config = config;
			initialized = true;
		}

		public static IObservable<LoginResult> Login(Dictionary<string, string> postData = null)
		{
			return NativePlugin.Login()
				// 二重ログイン検出時の再ログイン処理
				.Catch<ResultMessage, AlreadyLoggedInException>(_ =>
				{
					// Only an expired token is refreshed. If the refresh fails because the refresh
					// token expired, the user is logged out and logged in again. A valid token is
					// treated as a successful login.
					if (NativePlugin.IsAccessTokenExpired())
					{
						return NativePlugin.UpdateAccessToken()
							.SelectMany(NativePlugin.ExpandAccessTokenExpirationDate())
							.Catch<ResultMessage, RefreshTokenExpiredException>(__ =>
							{
								return NativePlugin.Logout()
									.SelectMany(NativePlugin.Login());
							});
					}

					return Observable.Return(new ResultMessage()
					{
						resultKind = ResultKind.Succeeded,
					});
				})
				// プロフィール未登録検出時の再ログイン処理
				.SelectMany(NativePlugin.PublishInternalSession())
				.SelectMany(
					NativePlugin.GetOlgId(postData)
						.Catch<GetOlgIdResultMessage, ProfileNotRegisteredException>(_ =>
						{
							return NativePlugin.RegisterProfile()
								.SelectMany(NativePlugin.GetOlgId(postData));
						})
				)
				.Select(x => new LoginResult()
				{
					OlgId = x.olgId,
					CallbackStatusCode = x.callbackStatusCode,
					CallbackResponseBody = x.callbackResponseBody,
				});
		}

		public static IObservable<LogoutResult> Logout()
		{
			return NativePlugin.Logout()
				.Select(x => new LogoutResult());
		}

		public static IObservable<MakeRequestResult> PostMakeRequest(string callbackUrl, Dictionary<string, string> postData)
		{
			if (!NativePlugin.IsLoggedIn())
			{
				// A user who is not logged in gets an error observable rather than a thrown
				// exception.
				return Observable.Throw<MakeRequestResult>(
					new InvalidOperationException("must be logged in")
				);
			}

			// Timeout sits before Retry, so each attempt gets 30 seconds and a timeout counts as a
			// failure to retry. Results arrive on the main thread.
			return CoreApi.PostMakeRequestAsObservable(
					name: string.Empty,
					callbackUrl: callbackUrl,
					postData: postData,
					queryParams: null,
					oauthKind: OAuthKind.TwoLegged,
					oauthParams: new OAuthParams()
					{
						consumerKey = Config.ConsumerKey,
						consumerSecret = Config.ConsumerSecret,
					},
					exploitId: NativePlugin.GetExploitId(),
					config: Config)
				.Timeout(TimeSpan.FromSeconds(30))
				.Retry(retryCount: 3)
				.Select(x => new MakeRequestResult(x))
				.ObserveOnMainThread();
		}

		internal static INativePlugin NativePlugin
		{
			get
			{
				if (!initialized)
				{
					throw new InvalidOperationException(typeof(Client).FullName + " is not initialized");
				}

				return AndroidPlugin.Instance;
			}
		}
	}
}
