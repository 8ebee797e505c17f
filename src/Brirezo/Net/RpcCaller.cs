/*
 * Queues JSON RPC calls and moves them on in steps the owner calls in turn. Call records a
 * context, CallRequests posts every context not yet sent, and CallResponses hands each context
 * with a response to its onDone, then disposes and drops it. OnDoneCall handles both success and
 * failure and links a finished request back to its context by reference. Terminate stops in-flight
 * requests and discards all contexts without calling onDone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Or.Net;
using Brirezo.Security;
using Or.Serialization;
using Brirezo.Services;
using UnityEngine;

namespace Brirezo.Net
{
	public sealed class RpcCaller
	{
		private sealed class CallContext
		{
			public string userId;
			public string sessionId;
			public RpcCommand command;
			public OnRpcDoneDelegate onDone;
			public Or.Net.HttpRequest request;
			public HttpResponse response;

			public CallContext(string userId, string sessionId, RpcCommand command, OnRpcDoneDelegate onDone) {
				this.userId = userId;
				this.sessionId = sessionId;
				this.command = command;
				this.onDone = onDone;			
			}
			~CallContext() {
				Dispose ();
			}
			/// <summary>
			/// Stops the request only while it is still in flight, with no response yet, then
			/// clears every reference; the finalizer runs this too.
			/// </summary>
			public void Dispose () {
				if( response == null && request != null ) {
					request.Stop();
				}
				userId = null;
				sessionId = null;
				command = null;
				onDone = null;
				request = null;
				response = null;
			}
		}

		private List<CallContext> m_contexts = new List<CallContext>();
		private string m_url;
		private string m_version;
		private bool m_debuggable;

		public RpcCaller(string url, string version, bool debuggable = false) {
			m_url = url;
			m_version = version;
			m_debuggable = debuggable;
		}

		public void Terminate() {
			foreach( var i in m_contexts ) {
				if( i.request != null ) {
					i.request.Stop();
				}
			}
			m_contexts.Clear();
		}
	
		public void Call(string userId, string sessionId, RpcCommand command, OnRpcDoneDelegate onDone) {
			if (String.IsNullOrEmpty(userId) || String.IsNullOrEmpty(sessionId) || command == null || onDone == null ) {
				throw new ArgumentNullException();
			}

			m_contexts.Add(new CallContext(userId, sessionId, command, onDone));
		}

		public void CallRequests() {
			var list = m_contexts.Where(i => null == i.request).ToArray();
			foreach( var i in list ) {
				CallRequest(i);
			}
		}

		private void CallRequest(CallContext c) {
			var postQuery = BuildQuery(c);
			var str = Json.Serialize(postQuery);
			var bytes = Encoding.UTF8.GetBytes(str);
			// The command and user id also go into the URL. For example, command login with user
			// 42 gives {m_url}?_c=login&_u=42. The body is the UTF-8 JSON of BuildQuery.
			c.request = new HttpRequest().PostBytes(string.Format("{0}?_c={1}&_u={2}", m_url, c.command.command, c.userId), bytes, null, OnDoneCall, OnDoneCall, null).Request();
		}

		private void OnDoneCall(Or.Net.HttpRequest request, HttpResponse response) {
			// A response whose request is no longer in m_contexts, such as after Terminate, is
			// ignored.
			var context = m_contexts.Where(i => request == i.request).FirstOrDefault();
			if( null == context ) {
				return;
			}
			context.response = response;
		}

		public void CallResponses() {
			// Copied to an array because CallResponse removes entries from m_contexts during the
			// loop.
			var list = m_contexts.Where(i => false == (null == i.response)).ToArray();
			foreach( var i in list ) {
				CallResponse(i);
			}
		}

		private void CallResponse(CallContext c) {
			var raw = Json.Deserialize(c.response.text);

			if(c.command != null){
				if( c.command.command != string.Empty ){
					// A body of exactly 404 reaches onDone as null, the same as a primitive JSON
					// value below.
					if( c.response.text == "404" ){
						raw = null;
					}
				}
			}
				
			if (raw != null && raw.IsPrimitive)
			{
				raw = null;
			}

			if( m_debuggable ) {
				Debug.Log( c.response.text );
			}

			c.onDone(c.command, raw);
			c.Dispose();
			m_contexts.Remove(c);
		}

		private Dictionary<string, object> BuildQuery(CallContext c) {

			var postQuery = new Dictionary<string, object>();
			postQuery["user_id"] = c.userId;
			postQuery["session_id"] = c.sessionId;
			postQuery["client_version"] = m_version;
			postQuery["method"] = c.command.command;
			postQuery["args"] = c.command.args;

			//リクエストに必要な値を追加
			Request.MakeItems (postQuery);

			// MakeItems fills postQuery in place, since it is non-null, adding the kgtimestamp,
			// kgpkey and kgnonce fields.
			return postQuery;
		}
	}
}
