/*
 * Checks player-entered text: ValidCharacters tests it locally against an allowed set read from a
 * text asset, and Call sends it to a server for registration, reporting a text id on success. Both
 * network paths run as coroutines on this component and answer only through the supplied
 * delegates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Or.DI;
using Or.Net;
using Or.Serialization;
using Brirezo.Configs;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Net;
using Brirezo.Security;

namespace Brirezo.Services
{
	public sealed class InspectionService : UnityEngine.MonoBehaviour, IService
	{
		#region Definitions

		public const string ERROR_MESSAGE_NOINPUT = "文字が入力されていません。";
		public const string ERROR_MESSAGE_DEFAULT = "利用できない文字が含まれています。\nもう一度入力してください。";

		#endregion


		#region Delegates

		public delegate void OnSuccessDelegate(string textId);
		public delegate void OnErrorDelegate();

		#endregion


		#region Properties

		[UnityEngine.SerializeField]
		private UnityEngine.TextAsset m_validCharacters;

		#endregion


		#region Methods

		/// <summary>
		/// Guests use the server registration path; other players take the TORVATRA path.
		/// </summary>
		public void Call(string message, OnSuccessDelegate onSuccess, OnErrorDelegate onError)
		{
			var config = Container.Get<ConfigService>().general;
			if (config.IS_GUEST_PLATFORM)
			{
				StartCoroutine(CallGuest(message, onSuccess, onError));
			}
			else
			{
				StartCoroutine(CallTorvatra(message, onSuccess, onError));
			}
		}

		IEnumerator CallTorvatra(string message, OnSuccessDelegate onSuccess, OnErrorDelegate onError)
		{
			Engine e = Container.Get<Engine>();
		    // With debug login enabled this path reports failure at once and sends nothing.
		    if (e.config.general.IS_DEBUG_LOGIN)
		    {
		        if (onError != null)
		            onError();
		        
		        yield break;
		    }
		}

		IEnumerator CallGuest(string message, OnSuccessDelegate onSuccess, OnErrorDelegate onError)
		{
			General config = Container.Get<ConfigService>().general;
			UserService user = Container.Get<UserService>();

			string url = PathHelper.Combine(config.LOGIN_URI, config.INSPECTION_REGISTER_PATH);
			// The body carries the guest platform id and the text, posted to LOGIN_URI joined with
			// INSPECTION_REGISTER_PATH.
			Dictionary<string, object> query = Request.MakeItems(new Dictionary<string, object>()
			{
				{ "platform_id", user.guestPlatformId },
				{ "text", message },
			});

			Brirezo.Net.HttpRequest req = new Brirezo.Net.HttpRequest();
			JsonObject res = null;
			// One delegate serves as both the success and the error handler, so res holds whatever
			// the response text parses to, even for a failed request.
			Or.Net.HttpResponseDelegate onDone = delegate(Or.Net.HttpRequest r1, Or.Net.HttpResponse r2)
			{
				res = Json.Deserialize(r2.text);
				if (config.OUTPUT_NETWORK_RESPONSE)
				{
					UnityEngine.Debug.Log(string.Format("InspectionService.CallGuest:text={0}, error={1}", r2.text, r2.error));
				}
			};
			req.Post(url, query, null, onDone, onDone);
			req.Request();
			// Polls once per frame; res is read only after the request has finished.
			while (!req.isDone) { yield return null; }

			string textId = string.Empty;
			if (null != res && res.IsDictionary)
			{
				JsonDictionary resdic = (JsonDictionary)res;
				if (resdic.ContainsKey("text_id"))
				{
					textId = (string)resdic["text_id"];
				}
			}

			// A missing, non-dictionary or empty text_id result counts as failure.
			if (string.IsNullOrEmpty(textId))
			{
				if (null != onError) { onError(); }
			}
			else
			{
				if (null != onSuccess) { onSuccess(textId); }
			}
		}

		public bool ValidCharacters(string text)
		{
			// Puts a backslash before every regex metacharacter in the allowed list so each is
			// taken literally inside the character class; for the list "a-z" the pattern becomes
			// ^[a\-z]*$, allowing only a, - and z.
			string s = Regex.Replace(m_validCharacters.text, @"[\\\*\+\.\?\{\}\(\)\[\]\^\$\-\|\/]", @"\$0");
			string p = @"^[" + s + @"]*$";
			// An empty string matches, since the class may repeat zero times.
			return Regex.IsMatch(text, p);
		}

		#endregion
	}
}
