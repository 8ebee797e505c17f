/*
 * Holds the player's login session, selected world, cached save data and lobby status, and runs
 * the account network calls as Unity coroutines. Initialize loads the encrypted guest credentials
 * from disk and chooses a requester from IS_GUEST_PLATFORM. Each network call then opens the
 * loading modal, runs the matching requester iterator with a Response holder, closes the modal and
 * copies fields out of Response.result. Initialize and Logout stop every coroutine running on this
 * component, and the guest credentials stay on disk between sessions.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Or.Net;
using Or.DI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Configs;
using Brirezo.Models;
using Brirezo.Helpers;
using Brirezo.Types;
using UnityEngine;
using Brirezo.Net;



namespace Brirezo.Services
{
	/// <summary>
	/// ユーザーサービス
	/// </summary>
    public sealed class UserService : MonoBehaviour, IService
	{
        private const string GUEST_ACCOUNT_STORE_KEY = "UserService.GuestAccount";

		/// <summary>
		/// Stored as JSON encrypted with Security.CryptAes. Both fields must be non-empty, or
		/// loading replaces the whole object with an empty one.
		/// </summary>
		public sealed class AuthenticationData
		{
			public string guestPlatformId = null;
			public string guestSecureToken = null;
		}

		/// <summary>
		/// Out-parameter for the requester iterators: a request callback stores the parsed body in
		/// result, and the caller reads it after the coroutine ends. If the callback never runs,
		/// result keeps its previous value.
		/// </summary>
		public class Response
		{
			public JsonObject result = null;
		}

		public UserService.Response ObtainResponse()
		{
			return new UserService.Response();
		}

		public delegate void OnUpdateUserDelegate();

		private UserServiceRequester requester
		{
			get;
			set;
		}

		public JsonCollection savedata { get; private set; }
		public JsonDictionary world { get; private set; }
		/// <summary>
		/// Falls back to 0 when no world is selected or the world has no world_id; worldName falls
		/// back to string.Empty in the same way.
		/// </summary>
		public int worldId
		{
			get { return (this.world != null && this.world.ContainsKey("world_id")) ? (int)this.world["world_id"] : 0; }
		}
		public string worldName
		{
			get { return (this.world != null && this.world.ContainsKey("name")) ? (string)this.world["name"] : string.Empty; }
		}

		/// <summary>
		/// Must run before any network call, because requester is null until it is set here. It
		/// also cancels any coroutines already running on this component.
		/// </summary>
		public void Initialize()
		{
			StopAllCoroutines();
			LoadAuthenticationData();
			Configs.General config = Container.Get<ConfigService>().general;
			if (config.IS_GUEST_PLATFORM == true)
			{
				this.requester = new UserServiceGuestRequester();
			}
			else
			{
				this.requester = new UserServiceTorvatraRequester();
			}
		}

		/// <summary>
		/// Reads the config on every access, so it follows the current IS_GUEST_PLATFORM value,
		/// while requester keeps the choice made in Initialize.
		/// </summary>
		public string platformId
		{
			get
			{
				Configs.General config = Container.Get<ConfigService>().general;
				if (config.IS_GUEST_PLATFORM == true)
				{
					return this.guestPlatformId;
				}
				else
				{
					return this.torvatraPlatformId;
				}
			}
		}

		public string debugTorvatraPlatformId { get; set; }
		public string torvatraPlatformId
		{
			get
			{
				// With IS_DEBUG_LOGIN set, the id comes from debugTorvatraPlatformId, which stays null
				// until something assigns it.
				return (ConfigService.instance.general.IS_DEBUG_LOGIN == true) ? this.debugTorvatraPlatformId : Container.Get<TorvatraService>().platformId;
			}
		}
		public UserService.AuthenticationData authenticationData { get; private set; }
		/// <summary>
		/// Dereferences authenticationData, which stays null until LoadAuthenticationData runs, so
		/// these getters need Initialize first.
		/// </summary>
		public string guestPlatformId
		{
			get { return this.authenticationData.guestPlatformId; }
		}
		public string guestSecureToken
		{
			get { return this.authenticationData.guestSecureToken; }
		}
		/// <summary>
		/// True only when both guest values are non-empty. LoadAuthenticationData applies the same
		/// test before it keeps data read from disk.
		/// </summary>
		public bool existsGuestAccount
		{
			get { return (!string.IsNullOrEmpty(this.guestPlatformId) && !string.IsNullOrEmpty(this.guestSecureToken)); }
		}
		public string userId { get; private set; }
		public string sessionId { get; private set; }
		public string infoAccessToken { get; private set; }
		public bool isLoggedin
		{
			get { return (!string.IsNullOrEmpty(this.userId) && !string.IsNullOrEmpty(this.sessionId)); }
		}
		public int loginStatusCode { get; private set; }

		public UserStatus status { get; private set; }
		public UserResource resource { get; private set; }

		public Evaluation evaluationType { get; set; }
		public bool evaluationOpen { get; set; }
		public bool gachaFreeDrown { get; set; }

		/// <summary>
		/// If the file is missing, any data already in memory is kept when both of its fields are
		/// set. In every case authenticationData is non-null once this method returns.
		/// </summary>
		public void LoadAuthenticationData()
		{
			Configs.General config = ConfigService.instance.general;
			string path = GetAuthenticationDataPath();
			if (System.IO.File.Exists(path) == true)
			{
				byte[] cryptText = System.IO.File.ReadAllBytes(path);
				string authenticationJson = Security.CryptAes.Decrypt(cryptText, config.ENCRYPT_PASSWORD);
				this.authenticationData = JsonMapper.ToObject<UserService.AuthenticationData>(authenticationJson);
			}

			// One empty field discards the other as well: a stored platform id with an empty token
			// leaves both fields null.
			if (this.authenticationData == null || string.IsNullOrEmpty(this.authenticationData.guestPlatformId) == true || string.IsNullOrEmpty(this.authenticationData.guestSecureToken) == true)
			{
				this.authenticationData = new UserService.AuthenticationData();
			}
		}

		/// <summary>
		/// Overwrites the whole file with the current authenticationData and creates the folder
		/// first. LoadAuthenticationData can read the file back only with the same ENCRYPT_PASSWORD
		/// and ENVIROMENT_KEY.
		/// </summary>
		public void SaveAuthenticationData()
		{
			Configs.General config = ConfigService.instance.general;
			string path = GetAuthenticationDataPath();
			string directoryPath = System.IO.Path.GetDirectoryName(path);
			if (System.IO.Directory.Exists(directoryPath) == false)
			{
				System.IO.Directory.CreateDirectory(directoryPath);
			}

			string authenticationJson = JsonMapper.ToJson(this.authenticationData);
			byte[] cryptText = Security.CryptAes.Encrypt(authenticationJson, config.ENCRYPT_PASSWORD);
			System.IO.File.WriteAllBytes(path, cryptText);
		}

		/// <summary>
		/// Builds persistentDataPath/AUTHENTICATION_DATA_PATH/&lt;Md5hex of ENVIROMENT_KEY&gt;.key,
		/// so each environment key gets its own credentials file.
		/// </summary>
		private static string GetAuthenticationDataPath()
		{
			Configs.General config = ConfigService.instance.general;
			string key = Security.Hash.Md5hex(config.ENVIROMENT_KEY);
			string dirPath = PathHelper.Combine(new string[] { Application.persistentDataPath, config.AUTHENTICATION_DATA_PATH });
			string fileName = string.Format("{0}.key", key);
			string path = PathHelper.Combine(new string[] { dirPath, fileName });
			return path;
		}

		public void SaveGuestAccount(string guestPlatformId, string guestSecureToken)
		{
			this.authenticationData.guestPlatformId = guestPlatformId;
			this.authenticationData.guestSecureToken = guestSecureToken;
			this.SaveAuthenticationData();
		}

		/// <summary>
		/// ゲストアカウントを作成します。
		/// </summary>
		public Coroutine CreateGuestAccount()
		{
			return StartCoroutine(this.InternalCreateAccount());
		}

		private IEnumerator InternalCreateAccount()
		{
			UserService.Response response = this.ObtainResponse();
			Configs.General config = Container.Get<ConfigService>().general;

			Container.Get<ModalService>().OpenLoading();
			yield return StartCoroutine(this.requester.CreateAccount(response));
			Container.Get<ModalService>().CloseLoading();

			// The pair is saved only when both platform_id and secure_token are present and
			// non-empty. A null result or a partial reply leaves the earlier guest data as it was.
			JsonDictionary json = (JsonDictionary)response.result;
			if (json != null &&
				json.ContainsKey("platform_id") == true &&
				json.ContainsKey("secure_token") == true &&
				string.IsNullOrEmpty((string)json["platform_id"]) == false &&
				string.IsNullOrEmpty((string)json["secure_token"]) == false)
			{
				this.SaveGuestAccount((string)json["platform_id"], (string)json["secure_token"]);
			}
			if (config.OUTPUT_NETWORK_RESPONSE == true)
			{
				Debug.Log(string.Format("UserService.InternalCreateAccount: platformId={0}", this.guestPlatformId));
			}
			yield break;
		}

		/// <summary>
		/// セーブデータを取得します。
		/// </summary>
		public Coroutine GetSavedata()
		{
			return StartCoroutine(this.InternalGetSavedata());
		}

		private IEnumerator InternalGetSavedata()
		{
			UserService.Response response = this.ObtainResponse();

			Container.Get<ModalService>().OpenLoading();
			yield return StartCoroutine(this.requester.GetSavedata(response));
			Container.Get<ModalService>().CloseLoading();

			JsonDictionary result = (JsonDictionary)response.result;
			// Caches savedata only when the body's result equals OK. Any other reply, or a request
			// that never called back, clears the cache to null.
			if (result != null && result.ContainsKey("result") == true && "OK" == (string)result["result"])
			{
				this.savedata = (JsonCollection)result["savedata"];
			}
			else
			{
				this.savedata = null;
			}
			yield break;
		}

		/// <summary>
		/// セーブデータを保存します。
		/// </summary>
		public Coroutine SetSavedata(SavedataType type, UserService.Response response)
		{
			return StartCoroutine(this.InternalSetSavedata(type, response));
		}

		private IEnumerator InternalSetSavedata(SavedataType type, UserService.Response response)
		{
			Container.Get<ModalService>().OpenLoading();
			yield return StartCoroutine(this.requester.SetSavedata(type, response));
			Container.Get<ModalService>().CloseLoading();

			// Drops the cached savedata whatever the server answered, so a later read needs
			// GetSavedata again.
			this.savedata = null;
			yield break;
		}

		/// <summary>
		/// ゲスト引き継ぎを実行します。
		/// </summary>
		public Coroutine SetGuestLinkage(UserService.Response response)
		{
			return StartCoroutine(this.InternalSetGuestLinkage(response));
		}

		private IEnumerator InternalSetGuestLinkage(UserService.Response response)
		{
			Container.Get<ModalService>().OpenLoading();
			yield return StartCoroutine(this.requester.SetGuestLinkage(response));
			Container.Get<ModalService>().CloseLoading();
			yield break;
		}

		public Coroutine GetWorlds(UserService.Response response)
		{
			return StartCoroutine(this.InternalGetWorlds(response));
		}

		private IEnumerator InternalGetWorlds(UserService.Response response)
		{
			Container.Get<ModalService>().OpenLoading();
			yield return StartCoroutine(this.requester.GetWorlds(response));
			Container.Get<ModalService>().CloseLoading();
			yield break;
		}

		public Coroutine SelectWorld(JsonDictionary world, UserService.Response response)
		{
			return StartCoroutine(this.InternalSelectWorld(world, response));
		}

		private IEnumerator InternalSelectWorld(JsonDictionary world, UserService.Response response)
		{
			Container.Get<ModalService>().OpenLoading();
			yield return StartCoroutine(this.requester.SelectWorld(world, response));
			Container.Get<ModalService>().CloseLoading();

			// The whole result is cast to string. Only an exact OK reply selects the world; any
			// other reply leaves the current world and URIs unchanged.
			if ("OK" == (string)response.result)
			{
				this.SetWorld(world);
			}
			yield break;
		}

		/// <summary>
		/// A null world clears the selection and passes string.Empty to SetupUri. A non-null world
		/// must contain a uri entry.
		/// </summary>
		public void SetWorld(JsonDictionary world)
		{
			this.world = world;
			Engine engine = Container.Get<Engine>();
			string appUri = string.Empty;
			if (this.world != null)
			{
				appUri = (string)world["uri"];
			}
			engine.config.SetupUri(appUri);
			engine.rpc.SetupUri();
		}

		public Coroutine Login(UserService.Response response)
		{
			return StartCoroutine(this.InternalLogin(response));
		}

		private IEnumerator InternalLogin(UserService.Response response)
		{
			Container.Get<ModalService>().OpenLoading();
			yield return StartCoroutine(this.requester.Login(response));
			Container.Get<ModalService>().CloseLoading();

			Configs.General config = Container.Get<ConfigService>().general;

			JsonDictionary json = (JsonDictionary)response.result;
			// A missing body or status_code counts as 500. Example: status_code 200 with user_id
			// and session_id stores both ids, while status_code 401 logs out.
			this.loginStatusCode = (json == null || json.ContainsKey("status_code") == false) ? 500 : (int)json["status_code"];
			if (this.loginStatusCode == 200)
			{
				this.userId = (string)json["user_id"];
				this.sessionId = (string)json["session_id"];
				this.evaluationOpen = false;
				this.evaluationType = Evaluation.NONE;
				this.gachaFreeDrown = false;

				// If info_access_token is absent, the earlier token is kept; only Logout clears
				// it.
				if (json.ContainsKey("info_access_token"))
				{
					this.infoAccessToken = (string)json["info_access_token"];

				}
			}
			else
			{
				this.Logout();
			}
			if (config.OUTPUT_NETWORK_RESPONSE == true)
			{
				Debug.Log(string.Format("UserService.InternalLogin: userId={0}", this.userId));
			}
			yield break;
		}

		/// <summary>
		/// デバッグ専用
		/// </summary>
		public Coroutine DebugLogin(string platformId)
		{
			return StartCoroutine(this.InternalDebugLogin(platformId));
		}

		/// <summary>
		/// Calls the debug login endpoint directly instead of going through requester. Because this
		/// is an iterator, the ArgumentNullException is raised when StartCoroutine first advances
		/// it. Unlike Login, a success here leaves the evaluation and gacha flags unchanged.
		/// </summary>
		private IEnumerator InternalDebugLogin(string platformId)
		{
			if (string.IsNullOrEmpty(platformId) == true)
			{
				throw new System.ArgumentNullException();
			}

			Container.Get<ModalService>().OpenLoading();

			Engine engine = Container.Get<Engine>();
			// platformId is appended directly to the end of DEBUG_LOGIN_PATH with no separator, so
			// DEBUG_LOGIN_PATH must already end where the id begins.
			string url = PathHelper.Combine(new string[] { engine.config.general.APP_URI, engine.config.general.SERVICE_PLATFORM_PATH, engine.config.general.DEBUG_LOGIN_PATH + platformId });

			HttpResponseDelegate onSuccess = delegate (Or.Net.HttpRequest req, HttpResponse res)
			{
				JsonDictionary json = (JsonDictionary)Or.Serialization.Json.Deserialize(res.text);
				this.loginStatusCode = (json == null || json.ContainsKey("status_code") == false) ? 500 : (int)json["status_code"];
				if (this.loginStatusCode == 200)
				{
					this.userId = (string)json["user_id"];
					this.sessionId = (string)json["session_id"];

					if (json.ContainsKey("info_access_token"))
					{
						this.infoAccessToken = (string)json["info_access_token"];
					}
				}
			};

			HttpResponseDelegate onError = delegate (Or.Net.HttpRequest req, HttpResponse res)
			{
				Debug.LogWarning(res.error);
				// A network error is recorded as 500 so that the check after the wait logs out.
				this.loginStatusCode = 500;
			};

			Brirezo.Net.HttpRequest request = new Brirezo.Net.HttpRequest();
			// The callbacks set the state; the loop below waits so the loading modal can be
			// closed before a failed login logs out.
			request.Get(url, null, null, onSuccess, onError).Request();

			while (request.isDone == false)
			{
				yield return null;
			}
			Container.Get<ModalService>().CloseLoading();
			if (this.loginStatusCode != 200)
			{
				this.Logout();
			}
			yield break;
		}

		/// <summary>
		/// ログアウトする
		/// </summary>
		public void Logout()
		{
			// Clears the session, world, savedata, lobby models and evaluation state.
			// authenticationData and loginStatusCode are kept, so a later Login can reuse the
			// stored guest account.
			StopAllCoroutines();
			this.userId = null;
			this.sessionId = null;
			this.status = null;
			this.resource = null;
			this.world = null;
			this.savedata = null;
			this.infoAccessToken = null;
			this.evaluationOpen = false;
			this.evaluationType = Evaluation.NONE;
		}

		/// <summary>
		/// ユーザーのロビー情報を更新する
		/// </summary>
		public void UpdateUser(JsonDictionary raw)
		{
			this.UpdateStatus((JsonDictionary)raw["status"]);
			this.UpdateResource((JsonDictionary)raw["resources"]);
		}

		private void UpdateStatus(JsonDictionary raw)
		{
			if (raw == null) { return; }
			// The first data builds the model and later data updates the same instance in place,
			// so references held elsewhere keep seeing current values.
			if (this.status == null)
			{
				this.status = new UserStatus(raw);
			}
			else
			{
				this.status.Update(raw);
			}
		}

		private void UpdateResource(JsonDictionary raw)
		{
			if (raw == null) { return; }
			if (this.resource == null)
			{
				this.resource = new UserResource(raw);
			}
			else
			{
				this.resource.Update(raw);
			}
		}
	}
}
