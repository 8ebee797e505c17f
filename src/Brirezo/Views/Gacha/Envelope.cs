/*
 * Animates one selectable envelope card: Enter or the quicker RedrawEnter tweens it to y = -6, and
 * on arrival OnEnterComplete records that resting position in StartPos and raises EndEnter with
 * the card. Select and Unselect swap between sprite1 and sprite2 and scale the card to 1.175 or
 * back to 1, while the Redraw variants instead lift it 32 units above StartPos or return it there,
 * so they rely on an entry tween having finished first.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.UI;

namespace Brirezo.Views.Gacha
{
	public class Envelope : MonoBehaviour
	{
		public GameObject sprite1;
		public GameObject sprite2;
		public GameObject newSprite;

		public Image NormalEnvelopeImage;
		public Image SelectedEnvelopeImage;

		private Vector3 StartPos;

		public delegate void EndEnterHandler(GameObject envelope);
		public event EndEnterHandler EndEnter;

		public void Initialize(Sprite _s1 = null, Sprite _s2 = null)
		{
			NormalEnvelopeImage.sprite = _s1;
			SelectedEnvelopeImage.sprite = _s2;

			sprite1.SetActive(true);
			sprite2.SetActive(false);
		}
		public bool isNew
		{
			set {
				newSprite.SetActive(value);
			}
		}

		public bool selected {
			get { 
				// The card counts as selected exactly while sprite2, the selected face, is active.
				return sprite2.activeSelf;
			}
		}

		public void Enter(float delay)
		{
			// iTween calls OnEnterComplete on this object by name, so renaming that method stops
			// StartPos and EndEnter from being set.
			iTween.MoveTo(gameObject, iTween.Hash("y", -6f, "time", 0.9f, "easetype", "easeOutCubic", "delay", delay, "oncomplete", "OnEnterComplete", "oncompletetarget", gameObject));
		}

		public void RedrawEnter(float delay)
		{
			iTween.MoveTo(gameObject, iTween.Hash("y", -6f, "time", 0.3f, "easetype", "easeOutCubic", "delay", delay, "oncomplete", "OnEnterComplete", "oncompletetarget", gameObject));
		}

		private void OnEnterComplete()
		{
			StartPos = gameObject.transform.position;
			EndEnter (gameObject);
		}	

		public void Select()
		{
			sprite1.SetActive(false);
			sprite2.SetActive(true);
			//親要素の中で一番手前に配置
			gameObject.transform.SetAsLastSibling();
			iTween.ScaleTo(gameObject, iTween.Hash("x",1.175f,"y",1.175f,"time",0.5f));

		}

		public void RedrawSelect()
		{
			sprite1.SetActive(false);
			sprite2.SetActive(true);
			gameObject.transform.position = StartPos;
			iTween.MoveTo(gameObject, iTween.Hash ("x", StartPos.x, "y", StartPos.y + 32f, "time", 0.5f));
		}

		public void Unselect()
		{
			sprite1.SetActive(true);
			sprite2.SetActive(false);
			iTween.ScaleTo(gameObject, iTween.Hash("x",1f,"y",1f,"time",0.5f));
		}

		public void RedrawUnSelect()
		{
			sprite1.SetActive(true);
			sprite2.SetActive(false);
			iTween.MoveTo(gameObject, iTween.Hash ("x", StartPos.x, "y", StartPos.y, "time", 0.5f));
		}
	}
}
