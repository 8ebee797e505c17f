/*
 * Turns a WebException that carries an HTTP response into one whose Result already holds the
 * status code and fully read body bytes, and disposes the response in the constructor.
 */
namespace TORVATRA.Unity.Net
{
    using System;
    using System.Net;

    public class HttpException : WebException
    {
        /// <summary>
        /// The base receives a null response, so callers read the status and body from Result
        /// rather than from Response.
        /// </summary>
        public HttpException(WebException innerException)
            : base(innerException.Message, innerException, innerException.Status, null)
        {
            using (var res = innerException.Response as HttpWebResponse)
            {
                if (res == null)
                {
                    // A WebException without an HttpWebResponse, such as a connection failure,
                    // cannot be wrapped and is rejected here.
                    throw new ArgumentException("innerException must have HttpWebResponse");
                }

                var result = new RawResult();
                result.StatusCode = (int) res.StatusCode;

                using (var stream = res.GetResponseStream())
                {
                    var body = CoreApi.ToBytesFromStream(stream, res.ContentLength);
                    result.Body = body;
                }

                Result = result;
            }
        }

        public RawResult Result { get; private set; }
    }
}
