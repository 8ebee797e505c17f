/*
 * iOS variant of the store sign-in: Login keeps the three callbacks and starts by logging out, and
 * the private OnSuccess, OnFailure and OnCancel handlers each fire their stored callback and then
 * clear all three, so one login reports one outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JSON = Or.Serialization.Json;

namespace Brirezo.Services
{
	public sealed class TorvatraServiceIos : TorvatraService
	{
		System.Action<object> m_onSuccess;
		System.Action m_onFailure;
		System.Action m_onCancel;

		private string m_platformId;
		public override string platformId { get { return m_platformId; } }

		public override Coroutine Authorize()
		{
			return StartCoroutine(InternalAuthorize());
		}

		IEnumerator InternalAuthorize()
		{
			yield break;
		}

		public override void SetWidgetVisibility(bool visibility)
		{
			
		}

		/// <summary>
		/// A second Login before completion replaces the earlier callbacks.
		/// </summary>
		public override void Login(Action<object> onSuccess, Action onFailure, Action onCancel)
		{
			m_onSuccess = onSuccess;
			m_onFailure = onFailure;
			m_onCancel = onCancel;

			InternalLogout();
		}

		void InternalLogin()
		{

		}

		void InternalRefreshToken()
		{

		}

		public void Logout(Action<string> onSuccess)
		{
			InternalLogout();
		}

		void InternalLogout()
		{

		}

		/// <summary>
		/// Dropping every callback after one fires means any later completion finds none to call.
		/// </summary>
		void Cleanup()
		{
			m_onSuccess = null;
			m_onFailure = null;
			m_onCancel = null;
		}

		void OnSuccess(object result)
		{
			if (null != m_onSuccess) { m_onSuccess(result); }
			Cleanup();
		}

		void OnFailure()
		{
			if (null != m_onFailure) { m_onFailure(); }
			Cleanup();
		}

		void OnCancel()
		{
			if (null != m_onCancel) { m_onCancel(); }
			Cleanup();
		}

		public override void MakeRequest(string url, Dictionary<string, string> post, MakeRequestResultDelegate onMakeRequestResult)
		{

		}
	}
}
