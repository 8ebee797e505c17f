/*
 * Info balloon for a card in the gacha view, holding name, job and stat fields. It hides itself on
 * Start.
 */
using UnityEngine;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views.Gacha
{
	public class Balloon : MonoBehaviour
	{
		public GameObject cursor;
		public Image icon;
		public UnityEngine.UI.Text honorName;
		public UnityEngine.UI.Text cardName;
		public UnityEngine.UI.Text jobName;
		public JobRankStars jobRankStars;
		public NumericText hp;
		public NumericText attack;
		public NumericText defence;
		public NumericText mattack;
		public NumericText mdefence;
		public JobIcon jobIcon;

		public float cursorPosition {

			set {
				var position = cursor.transform.position;
				// Clamps x to the range -230 to 230, so 300 becomes 230 and -500 becomes -230.
				// Only x changes.
				position.x = System.Math.Max(-230, System.Math.Min(value, 230));
				cursor.transform.position = position;
			}
		}

		private void Start()
		{
			gameObject.SetActive(false);
		}
	}
}
