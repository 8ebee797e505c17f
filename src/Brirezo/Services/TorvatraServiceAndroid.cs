using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using JSON = Or.Serialization.Json;

namespace Brirezo.Services
{
	/// <summary>
	/// Selected for the TORVATRA platform; platformId is always null and login, request and widget calls
	/// do nothing.
	/// </summary>
	public sealed class TorvatraServiceAndroid : TorvatraService
	{
		#region Properties

		public override string platformId { get { return null; } }

		#endregion


		#region Public methods

		/// <summary>
		/// Returns a coroutine that ends at once, so callers can yield on it.
		/// </summary>
		public override Coroutine Authorize()
		{
			return StartCoroutine(InternalAuthorize());
		}

		IEnumerator InternalAuthorize()
		{
			yield break;
		}

		public override void SetWidgetVisibility(bool visibility)
		{
			
		}

		public override void Login(Action<object> onSuccess, Action onFailure, Action onCancel)
		{
			
		}

		public override void MakeRequest(string url, Dictionary<string, string> post, MakeRequestResultDelegate onMakeRequestResult)
		{

		}

		#endregion
	}
}
