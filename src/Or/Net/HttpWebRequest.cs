/*
 * Sends an HttpRequest through Unity's WWW class. OnRequest creates the WWW and polls it each
 * frame until it is done, and times out when progress stops changing for timeout seconds.
 * OnResponse then hands the WWW to HttpWebResponse and clears the field. OnStop and a timeout both
 * drop the WWW, so the response is built from null and reports "timeout".
 */
using System.Collections;
using System.Collections.Generic;
using MimeTia;
using UnityEngine;

namespace Or.Net
{
    public class HttpWebRequest : HttpRequest
    {
        protected WWW m_www;
        protected float m_progress;

        /// <summary>
        /// 進捗状況を取得します.
        /// </summary>
        public override float progress { get { return m_progress; } }
        


        protected virtual WWW GetWWW()
        {
            // A null postData makes WWW send a GET; a body makes it a POST.
            return new WWW(this.url, this.postData, this.headers);
        }



        /// <summary>
        /// 通信を停止します.
        /// </summary>
        protected override void OnStop()
        {
            if(null != m_www){ m_www = null; }
        }

        /// <summary>
        /// タイムアウト時の処理
        /// </summary>
        protected virtual void OnTimeout()
        {
            if(m_www != null)
            {
                Debug.Log("timeout");

                isTimeout = true;
                this.OnStop();
            }
        }

        /// <summary>
        /// 通信中の処理を記述します. Coroutine で処理してください.
        /// </summary>
        protected override IEnumerator OnRequest()
        {
            m_www = GetWWW();

            float latesttime = Time.time;
            m_progress = m_www.progress;

            // The loop also ends when Stop or a timeout sets m_www to null.
            while(null != m_www && !m_www.isDone)
            {
                if(this.progress != m_www.progress)
                {
                    latesttime = Time.time;
                    m_progress = m_www.progress;
                }

                // The timer resets on each progress change, so it measures a stall, not total
                // time: with timeout 15 and progress stuck from t=10, the request times out once
                // Time.time passes 25.
                if(Time.time - latesttime > this.timeout)
                {
                    this.OnTimeout();
                    yield break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// 通信が終わったあとのレスポンスを作成する処理を記述します.
        /// </summary>
        protected override HttpResponse OnResponse()
        {
            WWW www = m_www;
            m_www = null;

            return new HttpWebResponse(www);
        }
    }
}
