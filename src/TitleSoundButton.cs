/*
 * Holds a song index and, when OnClick runs, raises ButtonClickEvent with that index if there are
 * subscribers; TitleSoundController sets the index and subscribes.
 */
using UnityEngine;
using System;
using Brirezo.Services;
using Or.DI;

public class TitleSoundButton : MonoBehaviour {

	private int songID;

	// ボタンを押したら外部に通知
	public event Action<int> ButtonClickEvent;

	public void setSongID(int _id){
		songID = _id;
	}

	public int getSongID(){
		return songID;
	}

	/*
	 * ボタンのクリックイベント時に呼びだされる
	 */
	public void OnClick()
	{
		OnSelect();
	}

	/*
	 * 各ボタンクリック時に外部に
	 * 　イベント通知
	 */
	private void OnSelect()
	{
		if (ButtonClickEvent != null) {
			ButtonClickEvent (getSongID ());
		}
	}
}
