using System.Collections.Generic;
using System.Net;
using MimeTia;
using Or.Serialization;
using UniLinq;
using UnityEngine;

namespace Or.Net
{
    public class HttpWebResponse : HttpResponse
    {
        protected string m_error;
        protected string m_text;
        protected byte[] m_bytes;
        protected int m_size;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HttpWebResponse(WWW www)
        {
            if(null == www)
            {
                m_error = "timeout";
                return;
            }

            m_error = www.error;
            // success reads m_error, set on the line above, so size is read only when the error is
            // null or empty.
            if(this.success)
            {
                m_size      = www.size;
            }

            // Failed responses keep size 0, so their text and bytes stay null.
            if(m_size > 0)
            {
                m_text      = www.text;
                m_bytes     = www.bytes;
            }

            www.Dispose();
            www = null;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~HttpWebResponse()
        {
            
        }



        public override bool success
        {
            get { return string.IsNullOrEmpty(this.error); }
        }

        public override string error
        {
            get { return m_error; }
        }

        public override string text
        {
            get { return m_text; }
        }

        public override byte[] bytes
        {
            get { return m_bytes; }
        }

        public override int size
        {
            get { return m_size; }
        }

        public override Dictionary<string , string> headers
        {
            // Always null; headers are not carried over.
            get { return null; }
        }

        public override HttpStatusCode statusCode
        {
            // Returns the enum's zero value rather than a real status.
            get { return default(HttpStatusCode); }
        }
    }
}
