/*
 * Cycles through pages of a dungeon report. setDungeonReportInfo stores the JSON pages, builds a
 * text row for each message of the current page and starts AutoRefresh, which advances a page
 * every three seconds through NextTextInit. NextTextInit moves the page index with wrap-around and
 * runs the NextText coroutine, which fades the root out, rebuilds the rows for the new page and
 * fades back in. isMessageAction blocks further page changes until that finishes.
 */
using UnityEngine;
using System.Collections;
using Or.Serialization;

public class DungeonReport : MonoBehaviour {


    [SerializeField]
    private GameObject TextObj;

    [SerializeField]
    private Transform Root;

    [SerializeField]
    private CanvasGroup RootCanvas;

    JsonCollection reports;

    /// <summary>
    /// Index of the page on display; setDungeonReportInfo keeps it, so only StopRefresh returns it
    /// to the first page.
    /// </summary>
    int message_id;

    bool isMessageAction = false;

    float time_counter = 0f;

    public void setDungeonReportInfo(JsonCollection _reports)
    {
        reports = null;
        reports = _reports;

        clearRoot();
        // Resetting the counter and restarting AutoRefresh gives the new data a full three
        // seconds.
        time_counter = 0f;
        StopCoroutine("AutoRefresh");

        int count = 0;
        foreach (JsonDictionary report in reports)
        {
            // Pages are walked by position, and if message_id is past the end nothing is built.
            // Each page needs a messages list, while color and text are optional per message.
            if (message_id == count)
            {

                JsonCollection messages = (JsonCollection)report["messages"];
                foreach (JsonDictionary message in messages)
                {
                    GameObject _obj = Instantiate(TextObj) as GameObject;
                    _obj.transform.SetParent(Root);
                    DungeonReportText rep = _obj.GetComponent<DungeonReportText>();
                    string col = string.Empty;
                    string text = string.Empty;
                    if (message.ContainsKey("color"))
                    {
                        col = (string)message["color"];
                    }
                    if (message.ContainsKey("text"))
                    {
                        text = (string)message["text"];
                    }
                    rep.setText(text, col);
                }
                break;
            }
            count++;
        }

        AutoRefreshStart();
    }

    public void NextTextInit(bool _isNext = true)
    {
        // Calls made during a fade are dropped, including the automatic ones.
        if (isMessageAction) { return; }
        isMessageAction = true;
        if (_isNext)
        {
            message_id++;
            // Resetting the timer means a manual page change also restarts the three-second wait.
            time_counter = 0f;
        }
        else
        {
            message_id--;
            time_counter = 0f;
        }
        // Wraps both ways: with 3 pages, next from 2 goes to 0 and back from 0 goes to 2.
        if (message_id < 0) { message_id = reports.Count - 1; }
        if (message_id >= reports.Count)
        {
            message_id = 0;
        }
        StopCoroutine("NextText");
        StartCoroutine("NextText");
    }

    IEnumerator NextText()
    {
        bool isFadeout = true;
        float alpha = 1f;
        while (isFadeout)
        {
            // Alpha drops by 0.1 each frame, so the fade out and the fade in take roughly ten
            // frames each.
            alpha -= 0.1f;
            if (alpha <= 0f)
            {
                alpha = 0f;
                isFadeout = false;
            }
            RootCanvas.alpha = alpha;
            yield return 0;
        }
        // Destroy removes the old rows at the end of the frame, so the new ones can be built right
        // away.
        clearRoot();
        if (reports != null)
        {
            int count = 0;
            foreach (JsonDictionary report in reports)
            {
                if (message_id == count)
                {
                    JsonCollection messages = (JsonCollection)report["messages"];

                    foreach (JsonDictionary message in messages)
                    {
                        GameObject _obj = Instantiate(TextObj) as GameObject;
                        _obj.transform.SetParent(Root);
                        DungeonReportText rep = _obj.GetComponent<DungeonReportText>();
                        string col = string.Empty;
                        string text = string.Empty;
                        if (message.ContainsKey("color"))
                        {
                            col = (string)message["color"];
                        }
                        if (message.ContainsKey("text"))
                        {
                            text = (string)message["text"];
                        }
                        rep.setText(text, col);
                    }
                    break;
                }
                count++;
            }
        }

        bool isFadein = true;
        while (isFadein)
        {
            alpha += 0.1f;
            if (alpha >= 1f)
            {
                alpha = 1f;
                isFadein = false;
            }
            RootCanvas.alpha = alpha;
            yield return 0;
        }
        // Cleared after the fade in finishes, or in OnDisable if the object is deactivated
        // while this coroutine is running.
        isMessageAction = false;
    }

    void clearRoot()
    {
        foreach (Transform child in Root)
        {
            Destroy(child.gameObject);
        }
    }

    void OnDisable()
    {
        isMessageAction = false;
        // Restores full opacity so the text is not left invisible if a fade was interrupted.
        RootCanvas.alpha = 1f;
    }


    public void AutoRefreshStart()
    {
        StopCoroutine("AutoRefresh");
        StartCoroutine("AutoRefresh");
    }

    IEnumerator AutoRefresh()
    {
        bool isAutoRefresh = true;
        float ChangeTime = 3f;
        while (isAutoRefresh)
        {
            time_counter += Time.deltaTime;
            if (time_counter >= ChangeTime)
            {
                time_counter = 0f;
                NextTextInit(true);
            }
            yield return 0;
        }
    }

    public void StopRefresh()
    {
        // Only the automatic cycle stops; a fade already running still finishes.
        message_id = 0;
        time_counter = 0f;
        StopCoroutine("AutoRefresh");

    }

}
