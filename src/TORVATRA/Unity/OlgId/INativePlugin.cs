/*
 * Internal native plugin contract. Login, logout, registration, session and token operations
 * return UniRx observables of result messages, and GetOlgId takes post data. The remaining members
 * answer login and access token state synchronously, with a nullable expiration date.
 */
using System;
using System.Collections.Generic;
using UniRx;
namespace TORVATRA.Unity.OlgId
{
	internal interface INativePlugin
	{
		IObservable<ResultMessage> Login();
		IObservable<ResultMessage> Logout();
		IObservable<ResultMessage> RegisterUser();
		IObservable<ResultMessage> RegisterProfile();
		IObservable<ResultMessage> PublishInternalSession();
		IObservable<GetOlgIdResultMessage> GetOlgId(Dictionary<string, string> postData);
		IObservable<ResultMessage> UpdateAccessToken();
		IObservable<ResultMessage> ExpandAccessTokenExpirationDate();
		bool IsLoggedIn();
		bool IsAccessTokenExpired();
		bool IsAccessTokenUpdatable();
		System.DateTime? GetAccessTokenExpirationDate();
		string GetExploitId();
		OAuthConsumerMessage GetOAuthConsumer();
	}
}
