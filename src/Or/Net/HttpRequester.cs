/*
 * Runs queued HttpRequest objects from a single MonoBehaviour. Add wraps each request in a context
 * with state NONE. Every Update, CallRequests starts up to maxConnections of them as coroutines
 * (REQUESTING), and a finished coroutine marks its context RECEIVED. CallResponses then builds
 * each received response, fires the matching callback and removes the context. Remove and
 * Terminate stop the coroutine and drop the context without a callback. The last HttpRequester to
 * run Awake becomes the shared instance.
 */
using MimeTia;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace Or.Net
{
    /// <summary>
    /// HttpRequest を実際にリクエストする Unity 側の処理を行うクラスです.
    /// </summary>
    public sealed class HttpRequester : MonoBehaviour
    {
        //===========================================================================================================
        // Enum
        //===========================================================================================================
        enum RequestState
        {
            NONE,
            REQUESTING,
            RECEIVED,
        }

        
        //===========================================================================================================
        // Class
        //===========================================================================================================
        class RequestContext
        {
            public HttpRequest request;
            public RequestState state;
            public Coroutine coroutine;
        }

        
        //===========================================================================================================
        // Property
        //===========================================================================================================
        public static HttpRequester instance { get; private set; }
        public int requestCount { get { return m_contexts.Count; } }


        //===========================================================================================================
        // Value
        //===========================================================================================================
        List<RequestContext> m_contexts = new List<RequestContext>();

        /// <summary>
        /// 最大接続数です. 0 を設定すると無限となります.
        /// </summary>
        public int maxConnections = 4;

        /// <summary>
        /// 最大再通信回数です.
        /// </summary>
        public int maxRetry;
        
        
        //===========================================================================================================
        // MonoBehaviour
        //===========================================================================================================
        void Awake()
        {
            // Destroys the earlier component, not its GameObject, so only the newest one is the
            // instance.
            if(null != instance){ Object.Destroy(instance); }
            instance = this;
        }

        void Update()
        {
            this.CallRequests();
            this.CallResponses();
        }


        //===========================================================================================================
        // Method
        //===========================================================================================================
        /// <summary>
        /// 全ての通信を強制終了します.
        /// </summary>
        public void Terminate()
        {
            // Iterates over a copy because Remove edits m_contexts.
            RequestContext[] contexts = m_contexts.ToArray();
            foreach(RequestContext context in contexts)
            {
                this.Remove(context.request);
            }
        }

        /// <summary>
        /// 通信リクエストを追加します.
        /// </summary>
        public void Add(HttpRequest request)
        {
            // The same request object is queued only once.
            if((from i in m_contexts where i.request == request select i).Count() > 0){ return; }

            RequestContext context = new RequestContext();
            context.request = request;
            context.state = RequestState.NONE;
            context.coroutine = null;
            m_contexts.Add(context);
        }
        
        /// <summary>
        /// 指定した通信リクエストを削除します.
        /// </summary>
        public void Remove(HttpRequest request)
        {
            RequestContext context = (from i in m_contexts where i.request == request select i).FirstOrDefault();
            if(null == context){ return; }
            if(null != context.coroutine){ this.StopCoroutine(context.coroutine); }
            context.request = null;
            context.coroutine = null;
            m_contexts.Remove(context);
        }

        /// <summary>
        /// 登録されているリクエストを処理します.
        /// </summary>
        public void CallRequests()
        {
            // A maxConnections of 0 or less means no limit.
            int max  = this.maxConnections <= 0 ? int.MaxValue : this.maxConnections;
            int busy = (from i in m_contexts where i.state == RequestState.REQUESTING select i).Count();
            // With the default 4 and 3 requests in flight, room is 1, so only one waiting request
            // starts this frame.
            int room = Mathf.Max(max - busy, 0);

            if(room <= 0){ return; }
            // Take keeps list order, so waiting requests start first-in, first-out.
            RequestContext[] contexts = (from i in m_contexts where i.state == RequestState.NONE select i).Take(room).ToArray();
            foreach(RequestContext context in contexts)
            {
                context.coroutine = this.StartCoroutine(this.CallRequest(context));
            }
        }

        /// <summary>
        /// 登録されているリクエストを処理します.
        /// </summary>
        IEnumerator CallRequest(RequestContext context)
        {
            context.state = RequestState.REQUESTING;
            // Waits on the request's own coroutine; the state becomes RECEIVED only after it ends,
            // including on timeout.
            yield return this.StartCoroutine(context.request.CallRequest());
            context.state = RequestState.RECEIVED;
            context.coroutine = null;
        }

        /// <summary>
        /// 通信完了後の処理を一斉に行います.
        /// </summary>
        void CallResponses()
        {
            // Copied to an array because Remove below edits the list.
            RequestContext[] contexts = (from i in m_contexts where i.state == RequestState.RECEIVED select i).ToArray();
            foreach(RequestContext context in contexts)
            {
                CallResponse(context);
                // Removed after the callback runs; during the callback the context is still
                // listed, so adding the same request from inside it is ignored.
                this.Remove(context.request);
            }
        }
        
        /// <summary>
        /// 通信完了後の処理を行います.
        /// </summary>
        void CallResponse(RequestContext context)
        {
            HttpResponse response = context.request.CallResponse();
            if(response.success)
            {
                if(null != context.request.onSucceeded)
                {
                    context.request.onSucceeded(context.request, response);
                }
            }
            else
            {
                if(null != context.request.onFailed)
                {
                    context.request.onFailed(context.request, response);
                }
            }
        }
    }
}
