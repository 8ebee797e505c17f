/*
 * A clickable map sprite that carries a cell ID and raises ClickEvent with itself when it is
 * clicked.
 */
using UnityEngine;
using System;
using Or.Serialization;
using UnityEngine.EventSystems;

using Or;
using Or.DI;
using MimeTia;
using Or.Net;

using Brirezo.Core;



public class DungeonMapHit : Brirezo.AS.Sprite, IPointerClickHandler
{

	public int cellID;

	public event System.Action<DungeonMapHit> ClickEvent;

	public void OnPointerClick(PointerEventData eventData)
	{
		// Throws NullReferenceException if nothing has subscribed to ClickEvent.
		ClickEvent(this);
	}
		
}
