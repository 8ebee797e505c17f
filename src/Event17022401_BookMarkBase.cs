/*
 * Shared bookmark bookkeeping: it holds page bookmarks in creation order plus one separate shop
 * bookmark, and finds a created one by type. It maps each BookMarkType to its PositionType slot
 * for the closed, open or active book states. BookMarkCloseActionAll plays an off animation on
 * every bookmark, using the top variant for the current page's bookmark. The enums' integer values
 * serve as indexes, so their order matters.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event17022401_BookMarkBase : MonoBehaviour {
	/// <summary>
	/// The index follows BookMarkType order, and the same bkm strings are matched in the
	/// controller's OnBookMarkAction.
	/// </summary>
	private string[] BoolMarkIdNames = {
		"bkm1",
		"bkm2",
		"bkm3",
		"shop",
		"none"
	};

	List<GameObject> m_CreatedObjs = new List<GameObject>();
	GameObject m_ShopCreatedObj;

	/// <summary>
	/// Throws IndexOutOfRangeException for ids outside 0 to 4.
	/// </summary>
	public string getBoolMarkIdNames(int _id)
	{
		return BoolMarkIdNames [_id];
	}

	public PositionType getPositionType_CLOSE(BookMarkType _type)
	{
		PositionType _returnValue = PositionType.NONE;

		switch(_type) {
		case BookMarkType.BKM_1:
			_returnValue = PositionType.BKM_1_CLOSE;
			break;
		case BookMarkType.BKM_2:
			_returnValue = PositionType.BKM_2_CLOSE;
			break;
		case BookMarkType.BKM_3:
			_returnValue = PositionType.BKM_3_CLOSE;
			break;
		case BookMarkType.SHOP:
			_returnValue = PositionType.SHOP_CLOSE;
			break;
		}

		return _returnValue;
	}

	public PositionType getPositionType_OPEN(BookMarkType _type)
	{
		PositionType _returnValue = PositionType.NONE;

		switch(_type) {
		case BookMarkType.BKM_1:
			_returnValue = PositionType.BKM_1_OPEN;
			break;
		case BookMarkType.BKM_2:
			_returnValue = PositionType.BKM_2_OPEN;
			break;
		case BookMarkType.BKM_3:
			_returnValue = PositionType.BKM_3_OPEN;
			break;
		case BookMarkType.SHOP:
			_returnValue = PositionType.SHOP_OPEN;
			break;
		}

		return _returnValue;
	}

	/// <summary>
	/// SHOP and NONE have no active slot and get NONE, as NONE also does in the close and open
	/// mappings.
	/// </summary>
	public PositionType getPositionType_ACTIVE(BookMarkType _type)
	{
		PositionType _returnValue = PositionType.NONE;

		switch(_type) {
		case BookMarkType.BKM_1:
			_returnValue = PositionType.BKM_1_ACTIVE;
			break;
		case BookMarkType.BKM_2:
			_returnValue = PositionType.BKM_2_ACTIVE;
			break;
		case BookMarkType.BKM_3:
			_returnValue = PositionType.BKM_3_ACTIVE;
			break;
		}

		return _returnValue;
	}
		
	public List<GameObject> getAllCreatedObjs()
	{
		return m_CreatedObjs;
	}
	public void AddCreatedObj(GameObject _obj)
	{
		m_CreatedObjs.Add (_obj);
	}
		
	public GameObject getShopCreatedObj()
	{
		return m_ShopCreatedObj;
	}
	public void setShopCreatedObj(GameObject _obj)
	{
		m_ShopCreatedObj = _obj;
	}

	public GameObject getObj(BookMarkType _type)
	{
		// Types below 3, meaning BKM_1 to BKM_3, are searched in the created list by their
		// script's type; SHOP and NONE both return the shop object, or null if none was made.
		if ((int)_type < 3) {
			foreach (GameObject obj in m_CreatedObjs) {
					Event17022401_BookMarkLWF lwfScript = obj.GetComponent<Event17022401_BookMarkLWF> ();
					if (lwfScript.getBookMarkType () == _type) {
						return obj;
					}
			}
		} else {
			if (m_ShopCreatedObj != null) {
				return m_ShopCreatedObj;
			}
		}

		return null;
	}

	public void BookMarkCloseActionAll(int _page, int _limitPage)
	{
		List<GameObject> _list = getAllCreatedObjs ();
		int _listCount = 0;
		foreach (GameObject _obj in _list) {
			BookMarkActions _action = BookMarkActions.BOTTOM_OFF;
			_listCount++;
			// Example: page 2 with limit 3 gives TOP_OFF to the second created bookmark and
			// BOTTOM_OFF to the rest; page 0 gives every bookmark BOTTOM_OFF. The shop bookmark
			// always gets BOTTOM_OFF.
			if (_page>0 && _page == _listCount && _listCount <= _limitPage) {
				_action = BookMarkActions.TOP_OFF;
			}
			Event17022401_BookMarkLWF _script = _obj.GetComponent<Event17022401_BookMarkLWF> ();
			_script.BookMarkAction (_action);
		}

		GameObject _shopObj = getShopCreatedObj ();
		if (_shopObj != null) {
			Event17022401_BookMarkLWF _shopScript = _shopObj.GetComponent<Event17022401_BookMarkLWF> ();
			_shopScript.BookMarkAction (BookMarkActions.BOTTOM_OFF);
		}
	}



	public enum BookMarkActions
	{
		BOTTOM,
		BOTTOM_IN,
		BOTTOM_OFF,
		BOTTOM_ON,
		BOTTOM_ON_MOUSE,
		BOTTOM_ACTIVE,
		TOP,
		TOP_OFF,
		TOP_ON,
		NONE
	}
	public enum BookMarkType
	{
		BKM_1,
		BKM_2,
		BKM_3,
		SHOP,
		NONE
	}
	/// <summary>
	/// Members double as indexes into the controller's position table: four CLOSE slots, four OPEN
	/// slots, three ACTIVE slots, then NONE.
	/// </summary>
	public enum PositionType
	{
		BKM_1_CLOSE,
		BKM_2_CLOSE,
		BKM_3_CLOSE,
		SHOP_CLOSE,
		BKM_1_OPEN,
		BKM_2_OPEN,
		BKM_3_OPEN,
		SHOP_OPEN,
		BKM_1_ACTIVE,
		BKM_2_ACTIVE,
		BKM_3_ACTIVE,
		NONE
	}
}
