/*
 * Abstract result of an HTTP call: success flag, error text, body as text and bytes, size, headers
 * and status code. HttpRequester reads success to choose between a request's onSucceeded and
 * onFailed.
 */
using System.Collections.Generic;
using System.Net;
using MimeTia;
using Or.Serialization;
using UniLinq;
using UnityEngine;

namespace Or.Net
{
    public abstract class HttpResponse
    {
        public abstract bool success { get; }

        public abstract string error { get; }

        public abstract string text { get; }

        public abstract byte[] bytes { get; }

        /// <summary>
        /// ダウンロードサイズをバイト単位で返します.
        /// </summary>
        public abstract int size { get; }

        /// <summary>
        /// ヘッダを取得します.
        /// </summary>
        public abstract Dictionary<string , string> headers { get; }

        /// <summary>
        /// HTTPステータスコードを取得します.
        /// </summary>
        public abstract HttpStatusCode statusCode { get; }
    }
}
