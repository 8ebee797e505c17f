/*
 * Tracks the book's current page within a limit and drives an LWF book animation whose movie clip
 * is chosen by a BookActions value. Init subscribes to the animation's finalize callback and plays
 * the first action. Each BookAction records the action, and when the animation finishes
 * FinalizeEvent receives it before it resets to NONE. setPage and the plus and minus steps raise
 * setPageEvent with the new page.
 */
using UnityEngine;
using Or.UI;

public class Event17022401_BookController : MonoBehaviour {

	[SerializeField]
	private LWFPX LWF_BOOK;

	private int m_PageLimit;
	private int m_NowPage;

	private BookActions m_NowAction = BookActions.NONE;

	private System.Action<BookActions> m_finalizeEvent;
	public event System.Action<BookActions> FinalizeEvent
	{
		add { m_finalizeEvent += value; } remove { m_finalizeEvent -= value; }
	}
	private System.Action<int> m_setPageEvent;
	public event System.Action<int> setPageEvent
	{
		add { m_setPageEvent += value; } remove { m_setPageEvent -= value; }
	}

	public void setPageLimit(int _pageLimit)
	{
		m_PageLimit = _pageLimit;
	}
	public int getPageLimit()
	{
		return m_PageLimit;
	}
	public int getNowPage()
	{
		return m_NowPage;
	}

	public void setPage(int _page)
	{
		m_NowPage = _page;
		if (m_setPageEvent != null) {
			m_setPageEvent (m_NowPage);
		}
	}

	public void setPagePlus()
	{
		// Pages run from 0 to m_PageLimit inclusive; at either bound nothing changes and no event
		// is raised.
		if (m_NowPage < m_PageLimit) {
			m_NowPage++;
			if (m_setPageEvent != null) {
				m_setPageEvent (m_NowPage);
			}
		}
	}
	public void setPageMinus()
	{
		if (m_NowPage > 0) {
			m_NowPage--;
			if (m_setPageEvent != null) {
				m_setPageEvent (m_NowPage);
			}
		}
	}

	public void Init(int _Page, BookActions _Action = BookActions.NONE)
	{
		// Passing NONE does nothing, not even storing the page, and each non-NONE call adds
		// another finalize subscription.
		if (_Action != BookActions.NONE) {
			m_NowPage = _Page;
			LWF_BOOK.FinalizeEvent += OnBookAction;
			LWF_BOOK.Init ();
			LWF_BOOK.ChangeMC ((int)_Action);
			BookAction (_Action);
		}
	}
		
	public void BookAction(BookActions _Action = BookActions.NONE)
	{
		if (_Action != BookActions.NONE) {
			m_NowAction = _Action;
			LWF_BOOK.ChangeMC ((int)_Action);
			LWF_BOOK.PlayEndAction_Init (string.Empty);
		}
	}
		
	private void OnBookAction(string MovieClipName = "")
	{
		if (m_finalizeEvent != null) {
			m_finalizeEvent (m_NowAction);
		}

		m_NowAction = BookActions.NONE;
	}

	/// <summary>
	/// Each member's integer value is passed to ChangeMC as the clip index, so reordering members
	/// changes which clip plays.
	/// </summary>
	public enum BookActions
	{
		BACK,
		CLOSE,
		COVER_START,
		COVER_STOP,
		FORWARD,
		OPEN,
		STOP,
		NONE
	}
}
