/*
 * Fades the required CanvasGroup in or out with iTween, raises ShowEvent or HideEvent when a fade
 * starts, and runs an optional callback when it ends. The original blocksRaycasts value is
 * captured on the first access to group. Hiding turns raycast blocking off, and a finished show
 * restores the captured value. A call when alpha is already at the target skips both the fade and
 * the event and only runs the callback.
 */
using System;
using UnityEngine;

namespace Brirezo.Components.Battle
{
	[RequireComponent(typeof(CanvasGroup))]
	public class CanvasGroupFader : MonoBehaviour
	{
		private bool m_blocksRaycasts;
		private CanvasGroup m_group;

		public event Action ShowEvent = delegate {};
		public event Action HideEvent = delegate {};

		public CanvasGroup group
		{
			get
			{
				if (m_group == null)
				{
					m_group = GetComponent<CanvasGroup>();
					m_blocksRaycasts = m_group.blocksRaycasts;
				}
				return m_group;
			}
		}

		public void ShowImmediate()
		{
			Show(0f);
		}

		public void HideImmediate()
		{
			Hide(0f);
		}

		public void Show(float time = 0.5f, Action callback = null)
		{
			if (group.alpha == 1f)
			{
				if (callback != null) callback();
				return;
			}

			ShowEvent();

			// fade
			iTween.ValueTo(gameObject,
			iTween.Hash("from", 0.0, "to", 1.0, "time", time, "easetype", iTween.EaseType.easeOutQuint,
			"onupdate", "OnUpdateGroupAlpha", "oncomplete", "OnCompleteShow", "oncompleteparams", callback ?? delegate {}));
		}

		public void Hide(float time = 0.5f, Action callback = null)
		{
			if (group.alpha == 0f)
			{
				if (callback != null) callback();
				return;
			}

			HideEvent();

			// The empty-delegate fallback lets OnCompleteShow and OnCompleteHide call the callback
			// without a null check.
			iTween.ValueTo(gameObject,
			iTween.Hash("from", 1.0, "to", 0.0, "time", time, "easetype", iTween.EaseType.easeOutQuint,
			"onupdate", "OnUpdateGroupAlpha", "oncomplete", "OnCompleteHide", "oncompleteparams", callback ?? delegate {}));
		}

		private void OnUpdateGroupAlpha(double a)
		{
			group.alpha = float.Parse(a.ToString());
		}

		private void OnCompleteShow(Action callback)
		{
			group.blocksRaycasts = m_blocksRaycasts;
			callback();
		}

		private void OnCompleteHide(Action callback)
		{
			group.blocksRaycasts = false;
			callback();
		}
	}
}
