/*
 * Wraps an LWF bookmark animation and its enter button for one BookMarkType. Init must run first:
 * it stores the type, registers the chain movie-clip names built from getBoolMarkIdNames, hooks
 * the animation's FinalizeEvent and initialises the animation. It then either plays a starting
 * action or hides the animation. Each BookMarkAction call shows the animation and switches it to
 * that action's clip. When the animation reports its end, FinalizeEvent receives that action and
 * the id name, and the stored action goes back to NONE.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Or.UI;

public class Event17022401_BookMarkLWF : Event17022401_BookMarkBase 
{
	[SerializeField]
	private Button enterbutton;
	[SerializeField]
	private LWFPX LWF_BOOKMARK;

	/// <summary>
	/// Raised by OnEnterButtonAction with the type stored by Init, or NONE before Init has set one.
	/// </summary>
	public event Action<BookMarkType> enterbuttonEvent;
	/// <summary>
	/// Receives the finished action as an int and the id name from setChainMC.
	/// </summary>
	public event Action<int,string> FinalizeEvent;
	/// <summary>
	/// Action whose clip is playing; NONE while idle, and reset to NONE after every finish report.
	/// </summary>
	private BookMarkActions m_NowAction = BookMarkActions.NONE;
	private BookMarkType m_BookMarkType = BookMarkType.NONE;
	private string m_idName = string.Empty;
	private List<string> ChainMCList = new List<string> ();

	public void OnEnterButtonAction()
	{
		if (this.enterbuttonEvent != null)
		{
			this.enterbuttonEvent(getBookMarkType());
		}
	}
	public Button getEnterButton()
	{
		return this.enterbutton;
	}
	public BookMarkType getBookMarkType()
	{
		return this.m_BookMarkType;
	}
	/// <summary>
	/// When _BkmType is NONE nothing is set up and null is returned; otherwise enterbutton is
	/// returned for the caller to wire.
	/// </summary>
	public Button Init(BookMarkType _BkmType = BookMarkType.NONE ,BookMarkActions _Action = BookMarkActions.NONE)
	{
		if (_BkmType != BookMarkType.NONE)
		{
			m_BookMarkType = _BkmType;
			setChainMC (_BkmType);
			this.LWF_BOOKMARK.FinalizeEvent += new Action<string>(this.OnBookMarkAction);
			this.LWF_BOOKMARK.Init();
			if (_Action != BookMarkActions.NONE)
			{
				this.LWF_BOOKMARK.ChangeMC((int)_Action);
				this.BookMarkAction(_Action);
			}
			else 
			{
				// Stays hidden until a later BookMarkAction call shows it.
				this.LWF_BOOKMARK.gameObject.SetActive(false);
			}
			return this.enterbutton;
		}
		return null;
	}
	/// <summary>
	/// NONE is ignored and leaves the animation as it is.
	/// </summary>
	public void BookMarkAction(BookMarkActions _Action = BookMarkActions.NONE)
	{
		if (_Action != BookMarkActions.NONE)
		{
			this.LWF_BOOKMARK.gameObject.SetActive(true);
			this.m_NowAction = _Action;
			this.LWF_BOOKMARK.ChangeMC((int)_Action);
			this.LWF_BOOKMARK.PlayEndAction_Init(string.Empty);
		}
	}
	private void OnBookMarkAction(string MovieClipName = "")
	{
		if (this.FinalizeEvent != null)
		{
			BookMarkActions act = m_NowAction;
			this.FinalizeEvent((int)m_NowAction,m_idName);
		}
		this.m_NowAction = BookMarkActions.NONE;
	}
	/// <summary>
	/// For an id name n this adds n_bottom, n_bottom_in and the rest, nine names in all. A null or
	/// empty id adds nothing, and the list is handed to the animation only when it has entries.
	/// </summary>
	private void setChainMC(BookMarkType _BkmType)
	{
		m_idName = string.Empty;
		if (_BkmType != BookMarkType.NONE)
		{
			m_idName = getBoolMarkIdNames((int)_BkmType);
		}
		if (m_idName != string.Empty && m_idName != null)
		{
			ChainMCList.Add (m_idName+"_bottom");
			ChainMCList.Add (m_idName+"_bottom_in");
			ChainMCList.Add (m_idName+"_bottom_off");
			ChainMCList.Add (m_idName+"_bottom_on");
			ChainMCList.Add (m_idName+"_bottom_on_mouse");
			ChainMCList.Add (m_idName+"_bottom_active");
			ChainMCList.Add (m_idName+"_top");
			ChainMCList.Add (m_idName+"_top_off");
			ChainMCList.Add (m_idName+"_top_on");
		}
		if (ChainMCList != null && ChainMCList.Count > 0)
		{
			LWF_BOOKMARK.setChainMC (ChainMCList.ToArray ());
		}
	}
}
