/*
 * Abstract contract for store-platform sign-in: subclasses authorize, log in through callbacks,
 * toggle a widget and send POST requests whose outcome comes back as a MakeRequestResult.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Brirezo.Core;

namespace Brirezo.Services
{
	/// <summary>
	/// Store-platform login and signed requests; TorvatraServiceProvider picks the concrete subclass
	/// from SERVICE_PLATFORM.
	/// </summary>
	public abstract class TorvatraService : MonoBehaviour, IService
	{
		#region Types

		/// <summary>
		/// code is the response status and data the body; the Google subclass sends 500 and the
		/// exception message when the call fails.
		/// </summary>
		public class MakeRequestResult
		{
			public int code;
			public string data;
		}

		#endregion


		#region Delegates

		public delegate void MakeRequestResultDelegate(MakeRequestResult result);

		#endregion


		#region Properties

		public abstract string platformId { get; }

		#endregion


		#region Public methods

		public abstract Coroutine Authorize();

		public abstract void Login(System.Action<object> onSuccess, System.Action onFailure, System.Action onCancel);

		public abstract void SetWidgetVisibility(bool visibility);

		public abstract void MakeRequest(string url, Dictionary<string, string> post, MakeRequestResultDelegate onMakeRequestResult);

		#endregion
	}
}
