using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

using Brirezo.Services;
using Brirezo.Helpers;

/// <summary>
/// Shows a message window that is dismissed by a click. Init loads the text by id from a bundle
/// path, while InitText takes the text directly. Both show a fixed character icon and remember a
/// return string chosen from the enum. Clicks are ignored while isFinish is true, which Init sets
/// during loading. Once the text is shown, a click calls Finish, which passes the return string to
/// FinalizeEvent subscribers and clears the window.
/// </summary>
public class MessageWindow : MonoBehaviour {

	public Button ClickArea;
	public Text messageText;

    string m_updateid = string.Empty;
    string m_text = string.Empty;

    private bool isFinish = false;
    private Action<string> m_ActEvent;
    public event Action<string> FinalizeEvent
    {
        add { m_ActEvent += value; }
        remove { m_ActEvent -= value; }
    }

    public Image WindowIconImage;
    public MessageArrow arrow;

    /// <summary>
    /// Guards the listener registration so repeated Init or InitText calls do not add OnClick more
    /// than once.
    /// </summary>
    bool isFirstInit = true;
    string m_returnParam = string.Empty;

    public enum returnStrParams
    {
        Prologue = 0,
        Epilogue,
    }

    /// <summary>
    /// Order must match returnStrParams, because getReturnStr indexes this array by the enum's int
    /// value.
    /// </summary>
    string[] returnStr =
    {
        "Prologue",
        "Epilogue",
    };

    public string getReturnStr(returnStrParams _StrID)
    {
        return returnStr[(int)_StrID];
    }

    public void OnClick()
    {
        if (!isFinish)
        {
            isFinish = true;
            Finish();
        }
    }

    public void Init(returnStrParams _StrID, string _id)
    {
        if (isFirstInit)
        {
            isFirstInit = false;
            ClickArea.onClick.AddListener(OnClick);
            WindowIconImage.gameObject.SetActive(false);
            //スプライト無し
        }
        messageText.text = string.Empty;

        arrow.Init(true);

        m_returnParam = getReturnStr(_StrID);

        m_updateid = _id;
        // Blocks clicks until gettext has shown the text and icon, where it is cleared.
        isFinish = true;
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

        req.LoadBundleAssetAsync(uri, delegate(string path, TextAsset asset) {
            m_text = asset.text;
        });
        yield return req.RequestWait();

        // The icon is loaded synchronously only after the text request completes, and then shown.
        messageText.text = m_text;

        var loader = Or.DI.Container.Get<AssetLoadService>();
        WindowIconImage.sprite = loader.LoadBundleAsset<Sprite>(ImageHelper.GetCharaChatIconPath(21000100, "normal"));
        //スプライト読み込み

        WindowIconImage.gameObject.SetActive(true);
        //スプライト表示

        isFinish = false;
    }

    public void InitText(returnStrParams _StrID, string _msg)
    {
        if (isFirstInit)
        {
            isFirstInit = false;
            ClickArea.onClick.AddListener(OnClick);
        }

        var loader = Or.DI.Container.Get<AssetLoadService>();
        WindowIconImage.sprite = loader.LoadBundleAsset<Sprite>(ImageHelper.GetCharaChatIconPath(21000100, "normal"));
        //スプライト読み込み

        WindowIconImage.gameObject.SetActive(true);

        arrow.Init(true);

        m_returnParam = getReturnStr(_StrID);

        m_text = _msg;
        m_updateid= string.Empty;
        messageText.text = m_text;
        // Text is available immediately here, so clicks are enabled right away.
        isFinish = false;
    }

    void Finish()
    {
        //Finish処理
        if (m_ActEvent != null)
        {
            // The return string is read before it is cleared; all cleanup happens only when a
            // subscriber exists.
            m_ActEvent(m_returnParam);
            m_returnParam = string.Empty;
            m_updateid = string.Empty;

            messageText.text = string.Empty;
            WindowIconImage.gameObject.SetActive(false);
        }
    }
}
