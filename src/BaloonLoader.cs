/*
 * Loads a message text by id from a bundle path, then spawns a MessageBaloon prefab under this
 * object and hands it that text. Init removes any balloon already spawned and restarts the load
 * coroutine. When the balloon raises its finalize event, the loader destroys it and raises its own
 * FinalizeEvent. Subscribers must attach before the balloon finishes its animation.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Services;
using Brirezo.Helpers;
public class BaloonLoader : MonoBehaviour {

	public GameObject Baloon;

    private GameObject baloonObj;
    private Action<bool> m_ActEvent;
    public event Action<bool> FinalizeEvent
    {
        add { m_ActEvent += value; }
        remove { m_ActEvent -= value; }
    }

    string m_updateid = string.Empty;
    string m_text = string.Empty;

    public void Init(string _id)
    {
        // Detaches and destroys a balloon already spawned before loading the new one.
        if (baloonObj != null)
        {
            var oldBaloon = baloonObj.GetComponent<MessageBaloon>();
            if (oldBaloon != null)
            {
                oldBaloon.FinalizeEvent -= OnBaloonFinalize;
            }
            GameObject.Destroy(baloonObj);
            baloonObj = null;
        }
        m_updateid = _id;
        // StopCoroutine by name only stops coroutines started by that same name, so restarting
        // this way keeps a single load in flight per Init.
        StopCoroutine("gettext");
        StartCoroutine("gettext");
    }

    IEnumerator gettext()
    {
        //Uri文字列生成
        //EventImages/16120901Text
        string uri = "EventImages/16120901Text/" + m_updateid + "/" + m_updateid + ".txt";
        //EventImages/16120901Text/01/01.txt

        ParallelRequest req = new ParallelRequest();

        // The callback only stores the text; the balloon is built after RequestWait returns, so
        // m_text is read once the request completes.
        req.LoadBundleAssetAsync(uri, delegate (string path, TextAsset asset) {
            m_text = asset.text;
        });
        yield return req.RequestWait();


        baloonObj = GameObject.Instantiate(Baloon) as GameObject;
        // Parenting to this object lets a later Init or OnBaloonFinalize find and destroy it
        // through baloonObj.
        baloonObj.transform.SetParent(gameObject.transform);
        var bl = baloonObj.GetComponent<MessageBaloon>();
        bl.FinalizeEvent += OnBaloonFinalize;
        bl.Init(m_text);
    }

    public void OnBaloonFinalize(bool _isFinish)
    {
        if (baloonObj != null)
        {
            GameObject.Destroy(baloonObj.gameObject);
            baloonObj = null;
        }
        Finish();
    }

    void Finish()
    {
        //Finish処理
        if (m_ActEvent != null)
        {
            // The loader always reports false, whatever value the balloon passed to
            // OnBaloonFinalize.
            m_ActEvent(false);
        }
    }
}
