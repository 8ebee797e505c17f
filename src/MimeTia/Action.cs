///////////////////////////////////////////////////////////////////////////////////
//------------------------------ WARNING ----------------------------------------//
//-- This file is generated automatically. Do not modify it unless you have kown clearly what this file is.--//
///////////////////////////////////////////////////////////////////////////////////
namespace MimeTia
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Behaviour attached to a view. isLoaded is false while OnViewLoad runs, and Controller waits
	/// on it before it registers and shows the view.
	/// </summary>
	public abstract class Action : MonoBehaviour
	{
		/********************* Generic Code *************************/
		public bool isLoaded { get; protected set;}
		protected Action() {}

		/****************** Message Callback **************/
		protected void OnViewLoadStart(Controller.EventData eventData) {StartCoroutine(OnViewLoading(eventData));}
		/// <summary>
		/// isLoaded is cleared first so a wait on it cannot pass on a stale true from an earlier
		/// load.
		/// </summary>
		protected IEnumerator OnViewLoading(Controller.EventData eventData) {
			isLoaded = false;
			// If OnViewLoad throws or never finishes, isLoaded stays false and the controller
			// waits on it forever.
			yield return StartCoroutine(OnViewLoad(eventData));
			isLoaded = true;
		}
		/**************** Customed Code *******************/
		protected virtual IEnumerator OnViewLoad(Controller.EventData eventData) {yield break;}
	}
}
