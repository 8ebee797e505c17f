/*
 * Shows one line of a dungeon report, optionally tinted by a hex colour code.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DungeonReportText : MonoBehaviour
{

    [SerializeField]
    private Text messageText;

    public void setText(string _text, string _colorCode = "")
    {
        if (_colorCode != string.Empty)
        {
            messageText.color = SetColor(_colorCode);
        }
        messageText.text = _text;
    }

    private Color SetColor(string colorVal)
    {
        string col_string = colorVal.ToUpper();
        // Appends an opaque alpha, so "#ff0000" becomes "#FF0000FF"; an empty code leaves the text
        // colour as it was.
        col_string += "FF";
        Color NewColor;

        ColorUtility.TryParseHtmlString(col_string, out NewColor);

        return NewColor;
    }

}
