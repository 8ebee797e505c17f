/*
 * Builds one line of a message feed from JSON. AddtextLine clones the feed_line_Obj template, sets
 * its date text, and passes message parts to the line's Event16122801feedlinetext component. Each
 * part is a dictionary with "type", "color" and "message". With isLf false, parts are added until
 * the first part of type "lf"; the line is then marked as such and returned without an underline.
 * With isLf true, parts before the first "lf" are skipped, and that part and every later one are
 * added.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;
using Brirezo.Components.UI;
using Or.DI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Types;
using UnityEngine.UI;
using Brirezo.Helpers;

public class Event16122801feed : MonoBehaviour
{
    public GameObject feed_line_Obj;
    public GameObject feed_lines_Root;

    public GameObject[] LinePoints;

    private GameObject[] next_delete_lines;

    void AddTextParts(Event16122801feedlinetext fl_t, JsonDictionary itemDict)
    {
        if (itemDict.ContainsKey("color") && itemDict.ContainsKey("message"))
        {
            fl_t.AddMessage((string)itemDict["color"], (string)itemDict["message"]);
        }
    }


    /// <summary>
    /// The new line is created without a parent, so the caller must place it.
    /// </summary>
    public GameObject AddtextLine(string DateStr, string DateColor, JsonCollection messageJson, bool isLf = false)
    {

        GameObject newLine = GameObject.Instantiate(feed_line_Obj) as GameObject;

        Event16122801feedlinetext fl_text = newLine.GetComponent<Event16122801feedlinetext>();

        fl_text.setDatetext(DateColor, DateStr, isLf);

        bool isCountry = false;
        if (messageJson != null)
        {
            var messages2 = new List<JsonDictionary>();

            messages2 = messageJson.Select(a => (JsonDictionary)a).ToList();

            foreach (JsonDictionary itemDict in messages2)
            {
                if (itemDict != null)
				{
					if (!isLf)
					{
						if (itemDict.ContainsKey("type"))
						{
							if ((string)itemDict["type"] != "lf")
							{
								AddTextParts(fl_text, itemDict);
							}
							else
							{
								fl_text.setIsLFMessage(true);
								return newLine;
							}
						}
					}
					else
					{
						// For example, part types [text, lf, text] with isLf true add the lf part
						// and the last text; with isLf false only the first text is added before
						// returning.
						if ((string)itemDict["type"] == "lf")
						{
							isCountry = true;
						}
						if(isCountry)
						{
							AddTextParts(fl_text, itemDict);
						}
					}
                }
            }
        }
        fl_text.setUnderLine();

        return newLine;
    }
}
