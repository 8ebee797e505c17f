/*
 * Implements each account call for guest play as an HTTP POST to LOGIN_URI joined with a
 * call-specific path from the config. Every call except SetGuestLinkage sends the device type, the
 * integer platform type and the guest platform id and secure token from UserService, passes them
 * through Request.MakeItems, and polls once per frame until the request is done. The success
 * callback stores the deserialized body in response.result. No error callback is given, so on
 * failure the result stays as the caller left it. SetGuestLinkage goes through TorvatraService
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Or.DI;
using Or.Net;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Configs;
using Brirezo.Models;
using Brirezo.Helpers;
using Brirezo.Security;
using Brirezo.Net;
using Brirezo.Types;


namespace Brirezo.Services
{
    public sealed class UserServiceGuestRequester : UserServiceRequester
    {
		public override IEnumerator GetMaintenance(UserService.Response response)
		{
			// Sends the same four fields as the account calls, to MAINTENANCE_PATH. Only the
			// parsed body is stored, and the caller interprets it.
			General config = Container.Get<ConfigService>().general;

			// DeviceService is read statically, while the credentials come from the UserService
			// instance, which must already have loaded its authentication data.
			string deviceType = DeviceService.deviceType;
			int platformTypeId = (int)config.SERVICE_PLATFORM;
			UserService user = Container.Get<UserService>();
			string platformId = user.guestPlatformId;
			string secureToken = user.guestSecureToken;
			Dictionary<string, object> items = new Dictionary<string, object>();
			items.Add("device_type", deviceType);
			items.Add("platform_type_id", platformTypeId);
			items.Add("platform_id", platformId);
			items.Add("secure_token", secureToken);
			// The dictionary returned by MakeItems is what gets posted; the raw items are not sent
			// directly.
			Dictionary<string, object> post = Request.MakeItems(items);

			string url = PathHelper.Combine(new string[] { config.LOGIN_URI, config.MAINTENANCE_PATH });
			Brirezo.Net.HttpRequest request = new Brirezo.Net.HttpRequest();
			// The callback captures response, so the caller's holder receives the body when the
			// request completes rather than when this line runs.
			request.Post(url, post, null, delegate (Or.Net.HttpRequest r2, HttpResponse r3)
			{
				response.result = Json.Deserialize(r3.text);
			}, null);

			//リクエスト
			request.Request();

			//レスポンス待機
			while (request.isDone == false)
			{
				yield return null;
			}

			yield break;
		}
            
		public override IEnumerator CreateAccount(UserService.Response response)
		{
			// Posts the guest id and token stored right now. On a device with no saved credentials
			// these are the nulls that LoadAuthenticationData leaves, and UserService then saves
			// the pair that is returned.
			General config = Container.Get<ConfigService>().general;

			string deviceType = DeviceService.deviceType;
			int platformTypeId = (int)config.SERVICE_PLATFORM;
			UserService user = Container.Get<UserService>();
			string platformId = user.guestPlatformId;
			string secureToken = user.guestSecureToken;
			Dictionary<string, object> items = new Dictionary<string, object>();
			items.Add("device_type", deviceType);
			items.Add("platform_type_id", platformTypeId);
			items.Add("platform_id", platformId);
			items.Add("secure_token", secureToken);
			Dictionary<string, object> post = Request.MakeItems(items);

			string url = PathHelper.Combine(new string[] { config.LOGIN_URI, config.GUEST_ACCOUNT_CREATE_PATH });
			Brirezo.Net.HttpRequest request = new Brirezo.Net.HttpRequest();
			request.Post(url, post, null, delegate (Or.Net.HttpRequest r2, HttpResponse r3)
			{
				response.result = Json.Deserialize(r3.text);
			}, null);

			//リクエスト
			request.Request();

			//レスポンス待機
			while (request.isDone == false)
			{
				yield return null;
			}
			yield break;
		}
        
        public override IEnumerator GetSavedata(UserService.Response response)
        {
			// Sends the same fields to GET_GUEST_SAVEDATA_PATH. UserService expects a result of OK
			// and a savedata collection in the body.
			Configs.General config = ConfigService.instance.general;

			string deviceType = DeviceService.deviceType;
			int platformTypeId = (int)config.SERVICE_PLATFORM;
			UserService user = Container.Get<UserService>();
			string platformId = user.guestPlatformId;
			string secureToken = user.guestSecureToken;
			Dictionary<string, object> items = new Dictionary<string, object>();
			items.Add("device_type", deviceType);
			items.Add("platform_type_id", platformTypeId);
			items.Add("platform_id", platformId);
			items.Add("secure_token", secureToken);
			Dictionary<string, object> post = Request.MakeItems(items);

            string url = PathHelper.Combine(new string[] { config.LOGIN_URI, config.GET_GUEST_SAVEDATA_PATH });
			Brirezo.Net.HttpRequest req = new Brirezo.Net.HttpRequest();
			req.Post(url, post, null, delegate (Or.Net.HttpRequest r1, HttpResponse r2)
			{
				response.result = Json.Deserialize(r2.text);
			}, null);

			//リクエスト
			req.Request();

			//レスポンス待機
			while (req.isDone == false)
			{
				yield return null;
			}

			yield break;
        }

		public override IEnumerator SetSavedata(SavedataType type, UserService.Response response)
		{
			Configs.General config = ConfigService.instance.general;

			string deviceType = DeviceService.deviceType;
			int platformTypeId = (int)config.SERVICE_PLATFORM;
			UserService user = Container.Get<UserService>();
			string platformId = user.guestPlatformId;
			string secureToken = user.guestSecureToken;
			Dictionary<string, object> items = new Dictionary<string, object>();
			items.Add("device_type", deviceType);
			items.Add("platform_type_id", platformTypeId);
			items.Add("platform_id", platformId);
			items.Add("secure_token", secureToken);
			// Sent as the enum's integer value, so a member numbered 2 is posted as 2.
			items.Add("savedata_type", (int)type);
			Dictionary<string, object> post = Request.MakeItems(items);

			string url = PathHelper.Combine(new string[] { config.LOGIN_URI, config.SET_GUEST_SAVEDATA_PATH });
			Brirezo.Net.HttpRequest req = new Brirezo.Net.HttpRequest();
			req.Post(url, post, null, delegate (Or.Net.HttpRequest r1, HttpResponse r2)
			{
				response.result = Json.Deserialize(r2.text);
			}, null);

			//リクエスト
			req.Request();

			//レスポンス待機
			while (req.isDone == false)
			{
				yield return null;
			}
			yield break;
		}
        
		/// <summary>
		/// Posts through TorvatraService with string-only items and the key "id", unlike the other
		/// calls, which use platform_id.
		/// </summary>
		public override IEnumerator SetGuestLinkage(UserService.Response response)
		{
			// No platform_type_id is sent, and the items are string-to-string, so the string form
			// of MakeItems is used.
			UserService user = Container.Get<UserService>();

			string deviceTypeEx = DeviceService.deviceType;
			string idEx = user.guestPlatformId;
			string secureToken = user.guestSecureToken;

			Dictionary<string, string> items = new Dictionary<string, string>();
			items.Add("device_type", deviceTypeEx);
			items.Add("id", idEx);
			items.Add("secure_token", secureToken);
			Dictionary<string, string> post = Request.MakeItems(items);

			Configs.General config = Container.Get<ConfigService>().general;
			
			string url = PathHelper.Combine(new string[] { config.LOGIN_URI, config.SET_GUEST_LINKAGE_PATH });

			var torvatra = Container.Get<TorvatraService>();
			// The callback captures done and sets it on any reply, so the loop also ends for
			// non-200 codes. The result is stored only for code 200 with a non-null response.
			bool done = false;
			torvatra.MakeRequest(url, post, delegate (TorvatraService.MakeRequestResult result)
			{
				done = true;
				if (result != null && result.code == 200)
				{
					if (response != null)
					{
						response.result = Json.Deserialize(result.data);
					}
				}
			});

			while (done == false)
			{
				yield return null;
			}
		}

		public override IEnumerator GetWorlds(UserService.Response response)
		{
			// Posts to WORLD_LIST_PATH. UserService hands the body to its caller without reading
			// it.
			Configs.General config = ConfigService.instance.general;

			string deviceType = DeviceService.deviceType;
			int platformTypeId = (int)config.SERVICE_PLATFORM;
			UserService user = Container.Get<UserService>();
			string platformId = user.guestPlatformId;
			string secureToken = user.guestSecureToken;
			Dictionary<string, object> items = new Dictionary<string, object>();
			items.Add("device_type", deviceType);
			items.Add("platform_type_id", platformTypeId);
			items.Add("platform_id", platformId);
			items.Add("secure_token", secureToken);
			Dictionary<string, object> post = Request.MakeItems(items);

			string url = PathHelper.Combine(new string[] { config.LOGIN_URI, config.WORLD_LIST_PATH });
			Brirezo.Net.HttpRequest req = new Brirezo.Net.HttpRequest();
			req.Post(url, post, null, delegate (Or.Net.HttpRequest r1, HttpResponse r2)
			{
				response.result = Json.Deserialize(r2.text);
			}, null);

			//リクエスト
			req.Request();

			//レスポンス待機
			while (req.isDone == false)
			{
				yield return null;
			}
		}
        
		public override IEnumerator SelectWorld(JsonDictionary world, UserService.Response response)
		{
			Configs.General config = ConfigService.instance.general;

			string deviceType = DeviceService.deviceType;
			int platformTypeId = (int)config.SERVICE_PLATFORM;
			UserService user = Container.Get<UserService>();
			string platformId = user.guestPlatformId;
			string secureToken = user.guestSecureToken;
			Dictionary<string, object> items = new Dictionary<string, object>();
			items.Add("device_type", deviceType);
			// world_id is copied from the chosen world unchanged, so the world must contain that
			// key. UserService afterwards compares the whole result with OK.
			items.Add("world_id", world["world_id"]);
			items.Add("platform_type_id", platformTypeId);
			items.Add("platform_id", platformId);
			items.Add("secure_token", secureToken);
			Dictionary<string, object> post = Request.MakeItems(items);

			string url = PathHelper.Combine(new string[] { config.LOGIN_URI, config.WORLD_SELECT_PATH });
			Brirezo.Net.HttpRequest req = new Brirezo.Net.HttpRequest();
			req.Post(url, post, null, delegate (Or.Net.HttpRequest r1, HttpResponse r2)
			{
				response.result = Json.Deserialize(r2.text);
			}, null);

			//リクエスト
			req.Request();

			//レスポンス待機
			while (req.isDone == false)
			{
				yield return null;
			}
		}
        
		public override IEnumerator Login(UserService.Response response)
		{
			// Adds device details for the login. Memory sizes are sent as strings, while
			// platform_type_id stays an integer.
			Configs.General config = ConfigService.instance.general;

			string deviceType = DeviceService.deviceType;
			string deviceModel = DeviceService.deviceModel;
			string operatingSystem = DeviceService.operatingSystem;
			string processorType = DeviceService.processorType;
			string graphicsDevice = DeviceService.graphicsDevice;
			string graphicsMemory = DeviceService.graphicsMemory.ToString();
			string systemMemory = DeviceService.systemMemory.ToString();
			int platformTypeId = (int)config.SERVICE_PLATFORM;
			UserService user = Container.Get<UserService>();
			string platformId = user.guestPlatformId;
			string secureToken = user.guestSecureToken;
			Dictionary<string, object> items = new Dictionary<string, object>();
			items.Add("device_type", deviceType);
			items.Add("device_model", deviceModel);
			items.Add("os", operatingSystem);
			items.Add("processor_type", processorType);
			items.Add("graphics_device", graphicsDevice);
			items.Add("graphics_memory", graphicsMemory);
			items.Add("system_memory", systemMemory);
			items.Add("platform_type_id", platformTypeId);
			items.Add("platform_id", platformId);
			items.Add("secure_token", secureToken);
			Dictionary<string, object> post = Request.MakeItems(items);

			// UserService reads status_code, user_id, session_id and info_access_token from the
			// parsed body.
			string url = PathHelper.Combine(new string[] { config.LOGIN_URI, config.GUEST_ACCOUNT_LOGIN_PATH });
			Brirezo.Net.HttpRequest req = new Brirezo.Net.HttpRequest();
			req.Post(url, post, null, delegate (Or.Net.HttpRequest r1, HttpResponse r2)
			{
				response.result = Json.Deserialize(r2.text);
			}, null);

			//リクエスト
			req.Request();

			//レスポンス待機
			while (req.isDone == false)
			{
				yield return null;
			}
		}
    }
}
