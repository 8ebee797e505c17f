/*
 * Wraps a UI button that reports its ButtonTypes value as an int through ClickEvent, once Init has
 * hooked the click listener. setInteractable toggles the button.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class OilCounterButton : MonoBehaviour {

    /// <summary>
    /// Values double as indices into OilControler's CounterButtons array.
    /// </summary>
    public enum ButtonTypes
    {
        TenMinus = 0,
        OneMinus,
        TenPlus,
        OnePlus,
    }

    public ButtonTypes BtType;

    public Button myBt;
    private Action<int> m_ClickEvent;
    public event Action<int> ClickEvent
    {
        add { m_ClickEvent += value; }
        remove { m_ClickEvent -= value; }
    }

    public void Init()
    {
        myBt.onClick.AddListener(onClick);
    }

    public void onClick()
    {
        if (m_ClickEvent != null)
        {
            m_ClickEvent((int)BtType);
        }
    }

    public void setInteractable(bool _isInteractable)
    {
        myBt.interactable = _isInteractable;
    }
}
