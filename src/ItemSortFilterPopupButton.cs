/*
 * Filter button that reports its own tag_name through ClickEvent when its click handler runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemSortFilterPopupButton : MonoBehaviour {
    public string tag_name;
    public event Action<string> ClickEvent;

    public void OnClickFilterButton()
    {
        if (ClickEvent != null) {
            ClickEvent (tag_name);
        }
    }
}
