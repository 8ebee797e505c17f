/*
 * Toggle-style button holding an index and a type ID. onClick raises ClickEvent with the index,
 * and listeners switch the look with setButtonOn and setButtonOff, which swap which of the two
 * objects is active.
 */
using Brirezo.Helpers;
using Or.Serialization;
using System;
using UnityEngine;

public class TypeSelectButton : MonoBehaviour {

public GameObject OnBtObj;
public GameObject OffBtObj;

public ImageLazyLoader OnBtImage;
public ImageLazyLoader OffBtImage;

public UnityEngine.UI.Button Bt;

 Action<int> _clickedCallback;
	private int index;
	/// <summary>
	/// Tracks only the last setButtonOn or setButtonOff call, not the objects' initial active
	/// state.
	/// </summary>
	private bool isButtonOn = false;
	private int m_typeID;

	public bool getIsButtonOn()
	{
		return isButtonOn;
	}

	public int getTypeID()
	{
		return m_typeID;
	}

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
	/// The index goes to ClickEvent listeners; the ID is read back through getTypeID.
	/// </summary>
	public void Init(int _index,int _ID,string _name)
	{
		index = _index;
		m_typeID = _ID;
	}

	


    public void onClick()
    {
        // Without subscribers a click does nothing.
        if (_clickedCallback != null) _clickedCallback(this.index);
    }

	public void setButtonOff()
	{
        OnBtObj.SetActive(false);
        OffBtObj.SetActive(true);
        isButtonOn = false;
	}

	public void setButtonOn()
	{
		isButtonOn = true;
        OnBtObj.SetActive(true);
        OffBtObj.SetActive(false);
    }

}
