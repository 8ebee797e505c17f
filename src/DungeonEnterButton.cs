/*
 * Places an enter button beside a selected map position, points an arrow up or down by row, plays
 * a cursor sound and spawns two effect animations there. The choice is reported through
 * EnterEvent, true for the enter button and false for the cancel panel, which also closes the
 * popup. SetUp must run once first to close the popup and wire both buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Services;
using Or.UI;
using Brirezo.Components.UI;

public class DungeonEnterButton : MonoBehaviour {

	[SerializeField] GameObject PopupRoot;
	[SerializeField] RectTransform EnterButtonRect;
	[SerializeField] Button EnterButton;
	[SerializeField] GameObject EnterButtonArrowUp;
	[SerializeField] GameObject EnterButtonArrowDown;
	[SerializeField] Button CancelPanelButton;

	[SerializeField] GameObject lwfEF1;
	[SerializeField] GameObject lwfEF2;
	[SerializeField] Transform lwfEfRoot;

	public event Action<bool> EnterEvent;
		
	public void SetUp()
	{
		ClosePopup ();

		EnterButton.onClick.AddListener(OnClickEnterButton);
		CancelPanelButton.onClick.AddListener(OnClickCancelButton);
	}

	public void OpenPopup( Vector2 _offset )
	{
		PopupRoot.SetActive (true);

		setPosition (_offset);
	}

	public void ClosePopup()
	{
		PopupRoot.SetActive (false);
		EnterButtonArrowUp.SetActive (false);
		EnterButtonArrowDown.SetActive (false);
	}

	public void OnClickEnterButton()
	{
		if(null != EnterEvent){
			EnterEvent( true );
		}
	}

	public void OnClickCancelButton()
	{
		ClosePopup ();

		if(null != EnterEvent){
			EnterEvent( false );
		}
	}

	/// <summary>
	/// Each call instantiates a new copy of the prefab under lwfEfRoot, moves the first
	/// RectTransform found on it or its children, and starts its LWF animation.
	/// </summary>
	public void EffectInit( Vector3 lwfpos , GameObject _makeobj )
	{
		GameObject lwfEF = GameObject.Instantiate(_makeobj);
		lwfEF.transform.SetParent (lwfEfRoot);
		RectTransform lwfEFRect = lwfEF.GetComponentInChildren<RectTransform>();
		lwfEFRect.anchoredPosition3D = lwfpos;
		LWFPX newLWFPX = lwfEF.GetComponent<LWFPX>();
		newLWFPX.Init();
		newLWFPX.PlayEndAction_Init( string.Empty );
	}


	/// <summary>
	/// _offset is scaled by 24 units per step. For (2,5): x = 24*3 + 46 - 13 = 105 and y = -24*6 +
	/// 104 = -40, with the down arrow. Rows below 4 put the button under the position by using -32
	/// instead of 104, and show the up arrow.
	/// </summary>
	public void setPosition( Vector2 _offset )
	{
		int offset = 24;
		int extra = -13;

		int posadjust_x = 70 - offset;
		int posadjust_y = 80 + offset;
		int arrowAdjust = 80 - (offset * 2);

		if(_offset.y < 4f){
			posadjust_y = -arrowAdjust;
			EnterButtonArrowUp.SetActive (true);
			EnterButtonArrowDown.SetActive (false);
		}else{
			EnterButtonArrowUp.SetActive (false);
			EnterButtonArrowDown.SetActive (true);
		}

		Or.DI.Container.Get<Brirezo.Services.SoundService>().Se.PlayDungeonSE(Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_CURSOLSET , true);

		Vector3 pos = new Vector3((offset * (_offset.x + 1)) + posadjust_x + extra , (offset * -(_offset.y + 1)) + posadjust_y , 0f);


		EnterButtonRect.anchoredPosition3D = pos;

		// The effect position drops the +1 and the row adjustment, so for (2,5) it is (48 + 46 +
		// 59, -120 - 14.4) = (153, -134.4).
		Vector3 lwfpos = new Vector3((offset * _offset.x) + posadjust_x + 59f , (offset * -(_offset.y)) - 14.4f , 0f);

		EffectInit(lwfpos,lwfEF1);
		EffectInit(lwfpos,lwfEF2);
	}
}
