/*
 * Builds one feed line from a date and a list of message entries: it instantiates feed_line_Obj,
 * sets the date and adds each entry's color and message to the line's feedlinetext.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

using Brirezo.Services;

using Or.Serialization;
using UniLinq;

public class Event16052701feed : MonoBehaviour {
    [SerializeField]
    public GameObject feed_line_Obj;
    [SerializeField]
    public GameObject feed_lines_Root;
    [SerializeField]
    public GameObject[] LinePoints;
     GameObject[] next_delete_lines;

    /// <summary>
    /// Adds nothing for an entry that lacks either "color" or "message".
    /// </summary>
    void AddTextParts(feedlinetext fl_t, JsonDictionary itemDict)
    {
        
            if (itemDict.ContainsKey("color") && itemDict.ContainsKey("message"))
            {
                fl_t.AddMessage((string)itemDict["color"], (string)itemDict["message"]);
            }
        
    }

    /// <summary>
    /// The new line is returned without a parent, and placing it is left to the caller. The first
    /// entry whose "type" is "lf" splits the list. With isLf false, the entries before it are
    /// added, entries without "type" are skipped, and at that entry the line is flagged and
    /// returned without an underline. With isLf true, the entries from it onward are added and the
    /// line is underlined. For [A, lf, B], false adds A, and true adds lf and B.
    /// </summary>
    public GameObject AddtextLine(string DateStr, string DateColor,JsonCollection messageJson,bool isLf = false)
    {
        GameObject ret_obj = Instantiate(feed_line_Obj);
        feedlinetext f_l_t = ret_obj.GetComponent<feedlinetext>();
        f_l_t.setDatetext(DateColor,DateStr, isLf);
        bool isjukyou = false;


        //add message data 
        if (messageJson != null)
        {
            var tes = new List<JsonDictionary>();
            tes = messageJson.Select(a => (JsonDictionary)a).ToList();
            foreach (JsonDictionary item in tes)
            {
                JsonDictionary itemDict = null;
                itemDict = item;
                if (itemDict != null)
                {
                    if (!isLf)
                    {
                        if (itemDict.ContainsKey("type"))
                        {
                            if ((string)itemDict["type"] != "lf")
                            {
                                AddTextParts(f_l_t, itemDict);
                            }
                            else
                            {
                                f_l_t.setIsLFMessage(true);
                                return ret_obj;
                            }
                        }
                    }
                    else
                    {
                        // isjukyou stays true once the first "lf" entry is seen, so that entry and
                        // all later ones are passed on.
                        if ((string)itemDict["type"] == "lf")
                        {
                            isjukyou = true;
                        }
                        if (isjukyou == true)
                        {
                            AddTextParts(f_l_t, itemDict);
                        }
                    }
                }
            }
        }
        f_l_t.setUnderLine();
        return ret_obj;
    }
}
