/*
 * Spawns bookmark prefabs under a root, places them at fixed anchored positions chosen by
 * PositionType, and animates them as the book opens or closes. Make appends page bookmarks to the
 * base class's created list, while MakeShop stores the single shop bookmark; both subscribe
 * OnBookMarkAction to the bookmark's finalize event. The ParamChange methods move bookmarks to
 * their open or closed slots, then play an animation, lifting the current page's bookmark to the
 * top. When a page bookmark finishes BOTTOM_IN, it switches to BOTTOM_ACTIVE.
 */
using UnityEngine;
using System.Collections.Generic;
using Or.UI;

public class Event17022401_BookMarkController : Event17022401_BookMarkBase {

	[SerializeField]
	private Transform BookMarkObjRoot;
	/// <summary>
	/// Prefabs indexed by BookMarkType value; NONE falls back to the first prefab.
	/// </summary>
	[SerializeField]
	private GameObject[] BookMarkObjs;

	/// <summary>
	/// Anchored positions indexed by PositionType: entries 0-3 are closed slots, 4-7 open slots and
	/// 8-10 active slots for bkm1 to bkm3, with the shop in the first two groups.
	/// </summary>
	private Vector2[] BookMarkPositons = {
		new Vector2 (667, -140),
		new Vector2 (667, -238),
		new Vector2 (667, -323),
		new Vector2 (667, -470),
		new Vector2 (950, -130),
		new Vector2 (950, -228),
		new Vector2 (950, -323),
		new Vector2 (949, -470),
		new Vector2 (1021, -140),
		new Vector2 (1021, -226),
		new Vector2 (1021, -340)
	};

	public GameObject getBookMarkObj(BookMarkType _type)
	{
		if (_type == BookMarkType.NONE) {
			return BookMarkObjs [0];
		} else {
			return BookMarkObjs [(int)_type];
		}
	}
	public Event17022401_BookMarkLWF getBookMarkLWF(BookMarkType _type)
	{
		if (_type == BookMarkType.NONE) {
			return null;
		} else {
			Event17022401_BookMarkLWF _script = BookMarkObjs [(int)_type].GetComponent<Event17022401_BookMarkLWF> ();
			return _script;
		}
	}

	/// <summary>
	/// The position goes on the first RectTransform GetComponentInChildren finds, which includes
	/// the root itself. The object is recorded even when it lacks the bookmark script, in which
	/// case null is returned.
	/// </summary>
	public Event17022401_BookMarkLWF Make(BookMarkType _type, PositionType _positionType, BookMarkActions _defaultAction = BookMarkActions.NONE)
	{
		var Memory = Object.Instantiate (getBookMarkObj(_type));
		Memory.transform.SetParent (BookMarkObjRoot);
		RectTransform rect = Memory.GetComponentInChildren<RectTransform> ();
		rect.anchoredPosition3D = (Vector3)getBookMarkPositon ((int)_positionType);

		var memoryScript = Memory.GetComponent<Event17022401_BookMarkLWF>();
		if (memoryScript != null)
		{
			memoryScript.FinalizeEvent += OnBookMarkAction;
			memoryScript.Init (_type, _defaultAction);
		}

		AddCreatedObj (Memory);

		return memoryScript;
	}
	/// <summary>
	/// Works like Make but replaces the single shop slot instead of appending, so a second call
	/// leaves the earlier object untracked.
	/// </summary>
	public Event17022401_BookMarkLWF MakeShop(BookMarkType _type, PositionType _positionType, BookMarkActions _defaultAction = BookMarkActions.NONE)
	{
		var Memory = Object.Instantiate (getBookMarkObj(_type));
		Memory.transform.SetParent (BookMarkObjRoot);
		RectTransform rect = Memory.GetComponentInChildren<RectTransform> ();
		rect.anchoredPosition3D = (Vector3)getBookMarkPositon ((int)_positionType);

		var memoryScript = Memory.GetComponent<Event17022401_BookMarkLWF>();
		if (memoryScript != null)
		{
			memoryScript.FinalizeEvent += OnBookMarkAction;
			memoryScript.Init (_type, _defaultAction);
		}

		setShopCreatedObj (Memory);

		return memoryScript;
	}

	public Vector2 getBookMarkPositon(int _id)
	{
		return BookMarkPositons [_id];
	}

	public void setPosition(BookMarkType _type, PositionType _positionType)
	{
		GameObject _obj = getObj (_type);
		if (_obj != null) {
			RectTransform rect = _obj.GetComponentInChildren<RectTransform> ();
			rect.anchoredPosition3D = (Vector3)getBookMarkPositon ((int)_positionType);
		}
	}

	public void OnBookMarkAction(int _ActionID, string _type)
	{
		// Only BOTTOM_IN completions are handled. The type string picks the list index, and an
		// unknown string falls to 0; this assumes bookmarks were made in bkm1, bkm2, bkm3 order.
		if (_ActionID == (int)BookMarkActions.BOTTOM_IN) {
			List<GameObject> _list = getAllCreatedObjs ();
			int _index = 0;
			switch (_type) {
			case "bkm1":
				_index = 0;
				break;
			case "bkm2":
				_index = 1;
				break;
			case "bkm3":
				_index = 2;
				break;
			}
			GameObject _obj = _list [_index];
			var	_bookMarkLwf = _obj.GetComponent<Event17022401_BookMarkLWF> ();
			_bookMarkLwf.BookMarkAction (BookMarkActions.BOTTOM_ACTIVE);
		}
	}

	public void BookMarkParamChange_AddEffect(string _bookAction, int _page=1)
	{
		List<GameObject> _list = getAllCreatedObjs ();
		if (_list.Count >= 1) {
			// _page is 1-based: page 1 selects the first created bookmark, and a page above the
			// list count throws.
			GameObject _obj = _list [_page - 1];
			var	_bookMarkLwf = _obj.GetComponent<Event17022401_BookMarkLWF> ();
			var	_boolMarkType = _bookMarkLwf.getBookMarkType ();

			// An action other than close or open leaves positions unchanged and only plays the
			// animation.
			if (_bookAction == "close") {
				setPosition (_boolMarkType, getPositionType_CLOSE (_boolMarkType));
			} else if (_bookAction == "open") {
				setPosition (_boolMarkType, getPositionType_OPEN (_boolMarkType));
			}

			_bookMarkLwf.BookMarkAction (BookMarkActions.BOTTOM_IN);
		}

		// The shop bookmark is repositioned and set to BOTTOM even when no page bookmark exists.
		BookMarkParamChangeShopItem (_bookAction,BookMarkActions.BOTTOM);
	}

	public void BookMarkParamChangeAll(string _bookAction, BookMarkActions _finishAction, int _page=0)
	{
		List<GameObject> _list = getAllCreatedObjs ();
		// _listCount is the 1-based page number of the bookmark being processed.
		int _listCount = 1;
		foreach (GameObject _obj in _list) {
			var _action = _finishAction;
			var	_bookMarkLwf = _obj.GetComponent<Event17022401_BookMarkLWF> ();
			var	_boolMarkType = _bookMarkLwf.getBookMarkType ();

			if (_bookAction == "close") {
				setPosition (_boolMarkType, getPositionType_CLOSE (_boolMarkType));
			} else if (_bookAction == "open") {
				setPosition (_boolMarkType, getPositionType_OPEN (_boolMarkType));
			}

			// Example: page 2 with three bookmarks puts the second at its active slot with TOP_ON
			// and gives the others _finishAction; page 0 applies _finishAction to all.
			if (_page > 0 && (_listCount-1) != _list.Count && _listCount == _page) {
				_action = BookMarkActions.TOP_ON;
				setPosition (_boolMarkType, getPositionType_ACTIVE (_boolMarkType));
			}

			_bookMarkLwf.BookMarkAction (_action);
			_listCount++;
		}
			
		// The shop bookmark gets BOTTOM_ON whatever _finishAction is.
		BookMarkParamChangeShopItem (_bookAction, BookMarkActions.BOTTOM_ON);
	}

	/// <summary>
	/// The shop's type comes from its script, so its close or open slot follows the type it was
	/// initialised with.
	/// </summary>
	private void BookMarkParamChangeShopItem(string _bookAction, BookMarkActions _finishAction)
	{
		GameObject _shopObj = getShopCreatedObj ();
		if (_shopObj != null) {
			var _shopLwf = _shopObj.GetComponent<Event17022401_BookMarkLWF> ();
			var _shopType = _shopLwf.getBookMarkType ();
			if (_bookAction == "close") {
				setPosition (_shopType, getPositionType_CLOSE (_shopType));
			} else if (_bookAction == "open") {
				setPosition (_shopType, getPositionType_OPEN (_shopType));
			}
			_shopLwf.BookMarkAction (_finishAction);
		}
	}
}
