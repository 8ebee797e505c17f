// Stands in for the web view plug-in's WebViewObject: nothing is shown or fetched; it records the pages it is
// told to load, its visibility, typed keys and scripts, and hands messages from the page to the Init callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> m_callback;
    readonly List<string> m_history = new List<string>();
    readonly List<string> m_scripts = new List<string>();
    readonly List<string> m_keys = new List<string>();

    /// <summary>The page now shown, or null.</summary>
    public string url { get { return m_history.Count == 0 ? null : m_history[m_history.Count - 1]; } }
    public bool visibility { get; private set; }
    public IReadOnlyList<string> evaluatedScripts { get { return m_scripts; } }
    public IReadOnlyList<string> typedKeys { get { return m_keys; } }

    /// <summary>cb receives each message the page sends (e.g. "OnCloseWebView?query").</summary>
    public void Init(Action<string> cb)
    {
        m_callback = cb;
    }

    public void SetVisibility(bool v) { visibility = v; }

    public void LoadURL(string url) { m_history.Add(url); }

    public void SetKeyString(string key) { m_keys.Add(key); }

    /// <summary>Records the script; "history.back();" goes back to the previous page.</summary>
    public void EvaluateJS(string js)
    {
        m_scripts.Add(js);
        if (js.Trim() == "history.back();" && m_history.Count > 1) m_history.RemoveAt(m_history.Count - 1);
    }

    /// <summary>What the shown page does when it calls into the game: the message goes to the Init callback.</summary>
    public void CallFromPage(string message)
    {
        if (m_callback != null) m_callback(message);
    }
}
