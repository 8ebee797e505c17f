/*
 * Covers the screen with four panels around a rectangular hole in a 1056x594 space where y is
 * measured down from the top. It also exposes its button's click event and interactable state, and
 * the alpha of its images. For example, the rect (100, 50, 200, 100) gives a left width of 100, a
 * top height of 50 at y 544, a right width of 756 at x 300 and a bottom height of 444. A zero rect
 * makes the right and bottom panels fill the screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Tutorial
{
	public class Rayguard : MonoBehaviour
	{
		const int SCREEN_WIDTH = 1056;
		const int SCREEN_HEIGHT = 594;

		public RectTransform left;
		public RectTransform right;
		public RectTransform top;
		public RectTransform bottom;
		public Button button;
		public Image[] images;

		public Button.ButtonClickedEvent onClick {
			get { return button.onClick; }
			set { button.onClick = value; }
		}

		public bool interactable {
			get { return button.interactable; }
			set { button.interactable = value; }
		}

		public void SetActive (bool active)
		{
			this.gameObject.SetActive (active);
		}

		public void SetAlpha (float alpha)
		{
			foreach (var image in images)
			{
				var _color = image.color;
				_color.a = alpha;
				image.color = _color;
			}
		}

		public void UnsetThroughArea ()
		{
			SetThroughArea (new Rect(0, 0, 0, 0));
		}

		public void SetThroughArea (Rect rect)
		{
			SetLeft (rect);
			SetTop (rect);
			SetRight (rect);
			SetBottom (rect);
		}

		private void SetLeft (Rect rect)
		{
			var sizeDelta = left.sizeDelta;
			sizeDelta.x = rect.x;
			left.sizeDelta = sizeDelta;
		}

		private void SetTop (Rect rect)
		{
			var position = top.localPosition;
			var sizeDelta = top.sizeDelta;
			sizeDelta.y = rect.y;
			position.y = SCREEN_HEIGHT - rect.y;
			top.sizeDelta = sizeDelta;
			top.localPosition = position;
		}

		private void SetRight (Rect rect)
		{
			var position = right.localPosition;
			var sizeDelta = right.sizeDelta;
			sizeDelta.x = SCREEN_WIDTH - (rect.x + rect.width);
			position.x = rect.x + rect.width;
			right.sizeDelta = sizeDelta;
			right.localPosition = position;
		}

		private void SetBottom (Rect rect)
		{
			var sizeDelta = bottom.sizeDelta;
			sizeDelta.y = SCREEN_HEIGHT - (rect.y + rect.height);
			bottom.sizeDelta = sizeDelta;
		}
	}
}
