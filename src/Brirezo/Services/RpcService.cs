/*
 * Sends RPC commands through an RpcCaller and routes their responses. SetupUri must run first: it
 * builds the endpoint from config and creates the caller, which Update pumps every frame. Call
 * opens the loading modal and passes the command, user id and session id to the caller. OnDone
 * reads status_code and error. On 200 it applies any user payload and hands the body to the
 * command's success callback; otherwise it reports the code to ErrorService; either way it closes
 * the modal. CallWait runs a coroutine that ends on success or when the shared release flag is
 * set.
 */
namespace Brirezo.Services
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Brirezo.Core;
	using Brirezo.Net;
	using Or.DI;
	using Or.Serialization;
	using UnityEngine;
	using Brirezo.Helpers;

	// *** クラスの説明 ***
	// 特定の処理を呼び出すメソッドを提供するクラスです。
	//
	[AddComponentMenuAttribute("")]
	public sealed class RpcService : MonoBehaviour, Brirezo.Core.IService
	{
		/// <summary>
		/// Holder that CallWait fills with the success body. ObtainResponse returns an empty one
		/// for this purpose.
		/// </summary>
		public sealed class Response
		{
			public JsonObject result;

			public Response()
			{
			}
		}

		/// <summary>
		/// Stays null until SetupUri runs. Update skips pumping while it is null, but Call uses it
		/// without a check, so SetupUri has to come first.
		/// </summary>
		private RpcCaller m_caller;

        //WAITでOFFる
        private bool isReleaseWait = false;
        /// <summary>
        /// Command names whose 404 responses end a pending CallWait. The list stays null until
        /// setReleaseWaitList first adds a name.
        /// </summary>
        private List<string> ReleaseWaitList;

		// *** フレーム更新処理 ***
		private void Update()
		{
			if(null != m_caller)
			{
				// Queued requests go out before responses are handled, within the same frame.
				m_caller.CallRequests();
				m_caller.CallResponses();
			}
		}

		// *** メソッドの説明 ***
		// 実行環境に合わせて、接続先を設定する。
		//
		public void SetupUri()
		{
			Brirezo.Core.Engine _engine  = Container.Get<Brirezo.Core.Engine> ();
			ConfigService ct = ConfigService.instance;
			// The endpoint is the app URI, the service platform path and the API path, joined in
			// that order.
			string path = PathHelper.Combine(new string[]{ct.general.APP_URI,ct.general.SERVICE_PLATFORM_PATH,ct.general.API_PATH});
			// The logging flag passed to the caller comes from the engine's config, while OnDone
			// reads it from ConfigService.
			m_caller = new RpcCaller(path,ct.general.CLIENT_VERSION,_engine.config.general.OUTPUT_NETWORK_RESPONSE);
		}

        public Response ObtainResponse()
        {
            return new Response();
        }

		// *** メソッドの説明 ***
		// オブジェクトの解放処理　終了時に呼ぶ。
		//
		public void Terminate()
		{
			if(null != m_caller)
			{
				m_caller.Terminate();
			}
			// Calls dropped here or failed before are never answered, so their waits end here.
			isReleaseWait = true;
		}

		// *** メソッドの説明 ***
		// 指定処理を呼び出す。
		//
		// - num0:指定処理の名前
		// - num1:レスポンスコールバックメソッド
        public void Call(RpcCommand command, OnRpcResultDelegate onSucceed = null)
		{
			if(null == command)
			{
				throw new ArgumentNullException();
			}

			UserService _userService = Container.Get<UserService> ();
			ModalService _modalService = Container.Get<ModalService> ();


			if(null != onSucceed)
			{
                // The callback is added with +=, so callbacks accumulate on the command object and
                // all of them run on success.
                command.onSucceed += onSucceed;
			}

			// Every Call opens the loading modal, and OnDone closes it once per response whatever
			// the status.
			_modalService.OpenLoading();
			m_caller.Call(_userService.userId, _userService.sessionId, command, OnDone);
		}

		// *** メソッド ***
		// レスポンス取得完了時に呼ばれる
		private void OnDone(RpcCommand command,JsonObject result)
		{
			// A null result, or one without status_code, is handled as code 500 with an empty
			// error.
			var tmpCode = 500;
			var tmpError = string.Empty;

			JsonDictionary retDic = (JsonDictionary)result;

			if(null != retDic)
			{
				if(retDic.ContainsKey("status_code"))
					tmpCode = (int)retDic["status_code"];

				if(retDic.ContainsKey("error"))
					tmpError = (string)retDic["error"];
			}

            //WAITで追加
            bool isListed404 = CheckWaitList(command.command, tmpCode.ToString());
            // The release flag is a single field, so a listed 404 ends every CallWait loop that is
            // currently waiting, not only the one for this command.
            if (isListed404)
            {
                isReleaseWait = true;
            }

            //WAITで条件変更  通信WAITがOFFの場合は実行されないようにする
            if (isListed404 == false)
            {
				// The debug log line is skipped for a listed 404.
				if (ConfigService.instance.general.OUTPUT_NETWORK_RESPONSE)
				{
					Debug.Log("RpcService.OnDone: command=" + command.command + ", code=" + tmpCode.ToString() + ", error=" + tmpError);
				}
            }

			// Only code 200 counts as success; every other code, including the 500 default, takes
			// the failure branch.
			if(200 == tmpCode)
            {
                // User data is applied and broadcast before onSucceed runs, so success callbacks
                // already see the updated user.
                OnResponseTrigger(retDic);

                if (null != command.onSucceed)
                {

                    // The callback receives only the body entry, not the whole response
                    // dictionary.
                    command.onSucceed((JsonObject)retDic["body"]);
                }
            
			}
			else
			{
                //WAITで追加
                if (CheckWaitList(command.command, tmpCode.ToString()))
                {
                    isReleaseWait = true;
                }

                //通信待ちなら、失敗処理を実行しない。通信を切る瞬間の404のすり抜けがあるので。
                if (isListed404 == false)
                {
					// Failure handling is skipped only for the response that releases the wait, so
					// a listed command's 404 never reaches ErrorService.
					Container.Get<ErrorService>().RpcFailed(tmpCode);
                }

            }

			Container.Get<ModalService> ().CloseLoading(false);
		}

		// *** メソッドの説明 ***
		// レスポンス取得完了時に呼ばれるデリゲイト
		private void OnResponseTrigger(JsonDictionary result)
		{
			// Responses without a user entry leave the user state untouched and broadcast nothing.
			if(!result.ContainsKey("user")) {
				return;
			}
			
			Brirezo.Core.Engine _engine  = Container.Get<Brirezo.Core.Engine> ();

			_engine.user.UpdateUser((JsonDictionary)result["user"]);
			// The broadcast follows UpdateUser, so listeners read the new values.
			_engine.dispatcher.BroadcastEvent ("OnGlobalUserUpdated");
        }

		// *** メソッドの説明 ***
		// 指定処理を呼び出し、処理完了を待つ
		public Coroutine CallWait(RpcCommand command, Response response = null)
		{
            // Callers can yield on the returned Coroutine to wait until the command succeeds or
            // the wait is released.
            return StartCoroutine(CallWaitCoroutine(command, response));
		}
 

		// *** メソッド ***
		// 指定処理を呼び出し、処理完了を待つコルーチン
		private IEnumerator CallWaitCoroutine(RpcCommand command, Response response)
		{
			bool isDone = false;

            //WAITでOFF
            isReleaseWait = false;
            

            // The release flag has just been cleared, so an earlier release cannot end this wait
            // at once. On success the lambda stores the body, if a holder was given, and marks the
            // loop done.
            Call(command, (JsonObject r)=>{
                if(null != response) { response.result = r; }
                isDone = true;
			});


			// Without success this loop ends only when the release flag is set: by a listed 404, or
			// by Terminate, which the error handling of any other failure reaches.
			while(!isDone) {
                //WAITで追加
                if (isReleaseWait)
                {
                    //ループを中止する
                    yield break;
                }
                else
                {
                    // The flags are checked once per frame.
                    yield return null;
                }
			}
		}
        //WAITで追加
        public void setReleaseWaitList(string _addstr)
        {
            // The first call creates the list and adds the name. Later calls add a name only if it
            // is not already present, so duplicates are never stored.
            if(ReleaseWaitList == null)
            {
                ReleaseWaitList = new List<string>();
            }
            else
            {
                if (ReleaseWaitList.Count > 0)
                {
                    foreach (string tmpStr in ReleaseWaitList)
                    {
                        if (tmpStr == _addstr)
                        {
                            return;
                        }
                    }
                }
            }

            ReleaseWaitList.Add(_addstr);
        }
        //WAITで追加
        public bool CheckWaitList(string _commandName, string _code)
        {
            // The code arrives as a string, and only "404" can match; OnDone passes the integer
            // status as its ToString.
            if (_code != "404")
            {
                return false;
            }

            // A null or empty list matches nothing, so no 404 releases a wait until a name has
            // been registered.
            if (ReleaseWaitList != null)
            {
                if (ReleaseWaitList.Count > 0)
                {
                    foreach (string tmpStr in ReleaseWaitList)
                    {
                        if (tmpStr == _commandName)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
