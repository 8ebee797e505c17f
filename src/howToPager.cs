/*
 * Page indicator button for a how-to screen. It stores a page number, shows the on or off sprite,
 * and on click raises ClickEvent with that page.
 */
using UnityEngine;
using System;

public class howToPager : MonoBehaviour {

public Sprite OnSprite;
public Sprite OffSprite;
public UnityEngine.UI.Image myImage;
public UnityEngine.UI.Button Bt;
public GameObject NewIcon;

public UnityEngine.UI.Image ExtraImage;
 Action<int> _clickedCallback;
int m_Page;

public event Action<int> ClickEvent
	{
		add 
		{
			_clickedCallback += value;
		}
		
		remove
		{ 
			_clickedCallback -= value;
		}
	}
    /// <summary>
    /// Shows or hides ExtraImage's object, whose sprite comes from setExtraImage.
    /// </summary>
    public void setNewIcon(bool _isNew)
    {
        ExtraImage.gameObject.SetActive(_isNew);
    }

    public void setExtraImage(Sprite _spr)
    {
        ExtraImage.sprite = _spr;
    }
    public void setPage(int _page)
	{
	m_Page = _page;
	}
	
	public int getPage()
	{
		return m_Page;
	}
	
	public void PagerSwitch(bool _isOn)
	{
		if(_isOn)
			myImage.sprite = OnSprite;
		else
			myImage.sprite = OffSprite;
	}
	
	public void onClick()
	{
	    // Reports page 0 if setPage was never called; without subscribers nothing happens.
	    if (_clickedCallback != null) _clickedCallback(this.m_Page);
	}
}
