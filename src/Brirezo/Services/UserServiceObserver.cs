/*
 * Holds at most one user-update listener and drops it when the component is destroyed. SetListener
 * replaces any earlier listener, and OnGlobalUserUpdated calls it only when one is set.
 */
using UnityEngine;

namespace Brirezo.Services
{
	public sealed class UserServiceObserver : MonoBehaviour
	{
		private UserService.OnUpdateUserDelegate m_onUpdateUserDelegate = null;

		public void OnDestroy()
		{
			this.RemoveListener();
		}

		public void SetListener(UserService.OnUpdateUserDelegate onUpdateUserDelegate)
		{
			this.m_onUpdateUserDelegate = onUpdateUserDelegate;
		}

		public void RemoveListener()
		{
			this.SetListener(null);
		}

		private void OnGlobalUserUpdated()
		{
			if (m_onUpdateUserDelegate != null)
			{
				this.m_onUpdateUserDelegate();
			}
		}
	}
}
