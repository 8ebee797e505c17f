/*
 * Describes one HTTP call and its callbacks, apart from how it is sent. Get, Post or PostBytes
 * fill the url, body, headers and callbacks and return the same object, so a call reads like
 * request.Get(...).Request(). Request hands the object to an HttpRequester, which runs CallRequest
 * as a coroutine, then calls CallResponse and fires onSucceeded or onFailed. Subclasses supply the
 * transport through OnRequest, OnResponse, OnStop and progress. Stop takes the request out of the
 * queue and drops its callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MimeTia;
using UniLinq;
using UnityEngine;

namespace Or.Net
{
    public abstract class HttpRequest : IProgress
    {
        /// <summary>
        /// HttpRequester calls this with the request and response when response.success is true,
        /// and onFailed when it is false.
        /// </summary>
        public HttpResponseDelegate onSucceeded;
        public HttpResponseDelegate onFailed;
        
        /// <summary>
        /// URLを表現します.
        /// </summary>
        public string url;
        /// <summary>
        /// Left null by Get; the request body for Post and PostBytes.
        /// </summary>
        public byte[] postData;
        public Dictionary<string, string> headers;


        /// <summary>
        /// タイムアウトまでの秒数です.
        /// </summary>
        public int timeout;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HttpRequest()
        {
            // 初期化.
            timeout = 15;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~HttpRequest()
        {
            onSucceeded = null;
            onFailed = null;
        }

        string BuildQueryString(Dictionary<string, string> items)
        {
            WWWForm form = new WWWForm();
            // Null items yield an empty string, so Get leaves the url unchanged.
            if(null == items){ return string.Empty; }

            foreach(KeyValuePair<string, string> item in items)
            {
                form.AddField(item.Key, item.Value);
            }
            // The form's URL-encoded body is reused as the query string, so fields a=1 and b=2
            // give "a=1&b=2".
            return Encoding.UTF8.GetString(form.data);
        }

        /// <summary>
        /// リクエストを作製します. GETのパラメーターは url に "?" 付きで追加してください.
        /// </summary>
        /// <param name="url">リクエストURLです.</param>
        /// <param name="items">クエリパラメーターです.</param>
        /// <param name="headers">ヘッダです.</param>
        /// <param name="onSucceed">成功時のメソッドです.</param>
        /// <param name="onFailed">失敗時のメソッドです.</param>
        public HttpRequest Get(string url,
                               Dictionary<string, string> items = null,
                               Dictionary<string, string> headers = null,
                               HttpResponseDelegate onSucceed = null,
                               HttpResponseDelegate onFailed = null)
        {
            string query = this.BuildQueryString(items);
            if(!string.IsNullOrEmpty(query)){ url = url + "?" + query; }

            this.url                         = url;
            // Cleared so a reused object does not keep a body from an earlier Post.
            this.postData                   = null;
            this.headers                    = headers;
            this.onSucceeded               = onSucceed;
            this.onFailed                   = onFailed;

            return this;
        }

        /// <summary>
        /// リクエストを作製します. バイナリ送信は postBytes メソッドを使用してください.
        /// </summary>
        /// <param name="url">リクエストURLです.</param>
        /// <param name="items">POSTデータです.</param>
        /// <param name="headers">ヘッダです.</param>
        /// <param name="onSucceed">成功時のメソッドです.</param>
        /// <param name="onFailed">失敗時のメソッドです.</param>
        public HttpRequest Post(string url,
                                Dictionary<string, object> items = null,
                                Dictionary<string, string> headers = null,
                                HttpResponseDelegate onSucceed = null,
                                HttpResponseDelegate onFailed = null)
        {
            WWWForm form = new WWWForm();
            if(null != items)
            {
                foreach(KeyValuePair<string, object> item in items)
                {
                    // Byte arrays become binary fields, which makes the form multipart; other
                    // values are sent as their ToString text and null values are left out.
                    if(item.Value is byte[])
                    {
                        form.AddBinaryData(item.Key, (byte[])item.Value);
                    }
                    else if(null != item.Value)
                    {
                        form.AddField(item.Key, item.Value.ToString());
                    }
                }
            }
            // Form headers such as the content type are always sent; keys the caller set win.
            if(null == headers){ headers = new Dictionary<string, string>(); }
            if(null != headers)
            {
                foreach(string key in form.headers.Keys)
                {
                    string k = key.ToString();
                    string v = form.headers[key].ToString();
                    if(!headers.ContainsKey(k))
                    {
                        // When the caller passes a dictionary, it is filled in place with the form
                        // headers it lacks.
                        headers.Add(k, v);
                    }
                }
            }

            this.url                         = url;
            // form.data is taken after all fields are added, so it matches the Content-Type header
            // copied above.
            this.postData                   = form.data;
            this.headers                    = headers;
            this.onSucceeded               = onSucceed;
            this.onFailed                   = onFailed;

            return this;
        }

        /// <summary>
        /// リクエストを作製します. 主にバイナリ送信を行うときに使用します.
        /// </summary>
        /// <param name="url">リクエストURLです.</param>
        /// <param name="bytes">バイナリデータです.</param>
        /// <param name="headers">ヘッダです.</param>
        /// <param name="onSucceed">成功時のメソッドです.</param>
        /// <param name="onFailed">失敗時のメソッドです.</param>
        /// <param name="args">その他渡したい引数です.</param>
        public HttpRequest PostBytes(string url,
                                     byte[] bytes,
                                     Dictionary<string, string> headers = null,
                                     HttpResponseDelegate onSucceed = null,
                                     HttpResponseDelegate onFailed = null,
                                     object args = null)
        {
            // A null body becomes an empty Post, keeping the headers and callbacks given here.
            if(null == bytes){ return Post(url, null, headers, onSucceed, onFailed); }

            this.url                         = url;
            this.postData                   = bytes;
            this.headers                    = headers;
            this.onSucceeded               = onSucceed;
            this.onFailed                   = onFailed;

            return this;
        }

        /// <summary>
        /// リクエストします.
        /// </summary>
        public HttpRequest Request()
        {
            HttpRequester requester = GetRequester();
            // Without a requester nothing is queued and no callback will fire.
            if(null == requester){ return this; }
            requester.Add(this);

            return this;
        }

        /// <summary>
        /// リクエストを停止します.
        /// </summary>
        public HttpRequest Stop()
        {
            HttpRequester requester = GetRequester();
            // When no requester exists Stop returns early, so OnStop is not called and isDone
            // stays unchanged.
            if(null == requester){ return this; }
            requester.Remove(this);
            OnStop();

            // Cleared so a response in flight can no longer reach the caller.
            onSucceeded = null;
            onFailed = null;

            isDone = true;

            return this;
        }

        /// <summary>
        /// リクエストを処理するリクエスターを返します.
        /// </summary>
        public virtual HttpRequester GetRequester()
        {
            // Virtual, so a subclass can route its requests to another requester.
            return HttpRequester.instance;
        }
        
        /// <summary>
        /// 処理が終了しているかどうかを取得します.
        /// </summary>
        public bool isDone { get; private set; }

        /// <summary>
        /// タイムアウトで失敗しているかどうかを取得します.
        /// </summary>
        public bool isTimeout { get; protected set; }



        #region HttpRequester用のメソッド

        /// <summary>
        /// 進捗状況を取得します.
        /// </summary>
        public abstract float progress { get; }

        /// <summary>
        /// 実際のリクエストを実行するメソッドです.
        /// </summary>
        public IEnumerator CallRequest()
        {
            // Returns the subclass coroutine, which HttpRequester starts and waits on.
            return this.OnRequest();
        }

        /// <summary>
        /// 実際のレスポンスを実行するメソッドです.
        /// </summary>
        public HttpResponse CallResponse()
        {
            // Set before the response is built, so isDone is already true when the callbacks run.
            isDone = true;
            return this.OnResponse();
        }

        /// <summary>
        /// リクエスト停止処理を行います.
        /// </summary>
        protected abstract void OnStop();
        #endregion




        #region プライベートメソッド

        /// <summary>
        /// 通信中の処理を記述します. Coroutine で処理してください.
        /// </summary>
        protected abstract IEnumerator OnRequest();

        /// <summary>
        /// 通信が終わったあとのレスポンスを作成する処理を記述します.
        /// </summary>
        protected abstract HttpResponse OnResponse();
        #endregion
    }
}
