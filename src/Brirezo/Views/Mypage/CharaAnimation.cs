/*
 * Pulses the object's scale once per start call. Over 0.1 s it shrinks, over the next 0.1 s it
 * grows at double rate, and over the last 0.1 s it shrinks again. It then resets the scale to 1
 * and stops, and a start call during a pulse is ignored.
 */
using UnityEngine;

namespace Brirezo.Views.Mypage
{
	public class CharaAnimation : MonoBehaviour
	{
		public float speed = 0.1f;

		private bool isMoving;
		private float timer;

		/// <summary>
		/// With speed 0.1 each phase changes scale by about 0.01, 0.02 and 0.01, so the net drift
		/// is near zero before the forced reset.
		/// </summary>
		void Update ()
		{

			if (isMoving) {
				timer += Time.deltaTime;

				if (timer < 0.1f) {
					SecretaryCurtailmentAnimation ();
				} else if (timer >= 0.1f && timer < 0.2f) {
					SecretaryExpansionAnimation ();
				} else if (timer >= 0.2 && timer < 0.3f) {
					SecretaryCurtailmentAnimation ();
				} else {
					timer = 0;
					SecretaryAnimationEnd ();
				}
			}
		}


		//秘書アニメーション開始
		public void SecretaryAnimationStart ()
		{
			if (isMoving) {
				return;
			}

			isMoving = true;
		}

		//秘書拡大アニメーション
		private void SecretaryExpansionAnimation ()
		{
			gameObject.transform.localScale = new Vector3 (gameObject.transform.localScale.x + 2 * speed * Time.deltaTime,
				gameObject.transform.localScale.y + 2 * speed * Time.deltaTime);
		}

		//秘書縮小アニメーション
		private void SecretaryCurtailmentAnimation ()
		{
			gameObject.transform.localScale = new Vector3 (gameObject.transform.localScale.x - speed * Time.deltaTime,
				gameObject.transform.localScale.y - speed * Time.deltaTime);
			
		}

		//秘書アニメーション終了
		private void SecretaryAnimationEnd ()
		{
			isMoving = false;
			gameObject.transform.localScale = new Vector3 (1, 1);
		}
	}
}
