/*
 * Shows the announcement board with the honor, card name and position lines. Show and Hide tween a
 * 0-to-1 value through iTween, which calls the update methods by name; Play starts the board's
 * three movies.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;
namespace Brirezo.Views.Transmigration
{
	[RequireComponent(typeof(CanvasGroup))]
	public class TransmigrateBoard : MonoBehaviour
	{
		public Text honorText;
		public Text cardNameText;
		public Text transmigrationText;
		public UILWFObject badgeMC;
		public UILWFObject badgeEffectMC;
		public UILWFObject starRepeatMC;
		private CanvasGroup m_group;
		private Vector3 m_fromPosition;
		private Vector3 m_toPosition;

		/// <summary>
		/// Looks up the CanvasGroup on first access and caches it; RequireComponent keeps one on
		/// the object.
		/// </summary>
		public CanvasGroup group
		{
			get
			{
				if (m_group != null)
					return m_group;
				return m_group = GetComponent<CanvasGroup>();
			}
		}

		public void Initialize (string cardName, string honorName, string positionName)
		{
			// The honor line is only filled and activated when a name is given; otherwise it keeps
			// its state from the scene.
			if (!string.IsNullOrEmpty (honorName)) {
				honorText.text = honorName;
				honorText.gameObject.SetActive (true);
			}

			cardNameText.text = string.Format ("{0} 殿", cardName);
			transmigrationText.text = string.Format ("本日付けをもって、{0}に命ずる。", positionName);
		}

		public void Show(Vector3 fromPosition, Vector3 toPosition, float time)
		{
			m_fromPosition = fromPosition;
			m_toPosition = toPosition;

			// The "onupdate" string must match OnUpdateShow, because iTween sends the call by
			// method name.
			iTween.ValueTo(
				gameObject,
				iTween.Hash(
					"from", 0f,
					"to", 1f,
					"time", time,
					"onupdate", "OnUpdateShow"
				)
			);
		}

		public void Play ()
		{
			badgeMC.Play();
			badgeEffectMC.Play();
			starRepeatMC.Play();
		}

		public void Hide(float time)
		{

			// Runs the value from 1 to 0 through OnUpdateFade only, so the board fades out without
			// moving.
			iTween.ValueTo(
				gameObject,
				iTween.Hash(
					"from", 1f,
					"to", 0f,
					"time", time,
					"onupdate", "OnUpdateFade"
				)
			);
		}

		private void OnUpdateShow(float value)
		{
			// For example, with Show's (0,20,0) to (0,0,0) points, a value of 0.5 places the board
			// at y 10.
			transform.localPosition = Vector3.Lerp (m_fromPosition, m_toPosition, value);

			OnUpdateFade (value);
		}

		private void OnUpdateFade(float value)
		{
			group.alpha = value;
			badgeMC.SetAlpha (value);
			badgeEffectMC.SetAlpha (value);
			starRepeatMC.SetAlpha (value);
		}
	}
}
