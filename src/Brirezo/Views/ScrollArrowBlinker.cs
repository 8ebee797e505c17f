/*
 * Shows scroll hint arrows around a ScrollRect on the same object, each arrow appearing while
 * content lies beyond that edge. Awake hides the assigned arrows, OnViewAdd subscribes to the
 * scroll position and applies it once, and each later position change toggles the arrows again.
 * Any arrow left unassigned is skipped throughout.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    internal class ScrollArrowBlinker : MonoBehaviour
    {
        /// <summary>
        /// ScrollView Top
        /// </summary>
        public GameObject topArrow;

        /// <summary>
        /// ScrollView Bottom
        /// </summary>
        public GameObject bottomArrow;

        public GameObject leftArrow;

        public GameObject rightArrow;

        private ScrollRect _scrollRect;

        // 初期状態では矢印を非表示
        void Awake()
        {
            if (topArrow != null)
                topArrow.SetActive(false);

            if (bottomArrow != null)
                bottomArrow.SetActive(false);

            if (leftArrow != null)
                leftArrow.SetActive(false);

            if (rightArrow != null)
                rightArrow.SetActive(false);
        }

        void OnViewAdd()
        {
            _scrollRect = GetComponent<ScrollRect>();
            // Without a ScrollRect nothing is subscribed, so the arrows stay hidden as Awake left
            // them.
            if (_scrollRect)
            {
                _scrollRect.onValueChanged.AddListener(OnValueChanged);
                // Invoking the listener once with the current normalizedPosition sets the arrows
                // for the starting position before any scrolling happens.
                _scrollRect.onValueChanged.Invoke(_scrollRect.normalizedPosition);
            }
        }

        /// <summary>
        /// ScrollViewの位置が変化したら呼ばれるメソッド
        /// </summary>
        void OnValueChanged(Vector2 position)
        {
            if (topArrow != null)
                topArrow.SetActive(IsTopArrowActive(position));

            if (bottomArrow != null)
                bottomArrow.SetActive(IsBottomArrowActive(position));

            if (leftArrow != null)
                leftArrow.SetActive(IsLeftArrowActive(position));

            if (rightArrow != null)
                rightArrow.SetActive(IsRightArrowActive(position));
        }

        bool IsTopArrowActive(Vector2 position)
        {
            // Normalized y runs from 0 at the bottom to 1 at the top, so the top arrow shows
            // whenever the view is not at the top. For example, y = 0.5 shows both vertical
            // arrows, while y = 1 shows only the bottom one.
            return IsVerticalActive() && position.y < 1.0f;
        }

        bool IsBottomArrowActive(Vector2 position)
        {
            return IsVerticalActive() && position.y > 0.0f;
        }

        bool IsVerticalActive()
        {
            // An axis counts only if content exists, that axis scrolls, and the content is taller
            // than this object's own RectTransform. Equal heights hide both vertical arrows.
            return _scrollRect.content != null
                && _scrollRect.vertical
                && _scrollRect.content.rect.height > GetComponent<RectTransform>().rect.height;
        }

        bool IsLeftArrowActive(Vector2 position)
        {
            // Normalized x runs from 0 at the left to 1 at the right, so x = 0 hides the left
            // arrow and x = 1 hides the right one.
            return IsHorizontalActive() && position.x > 0.0f;
        }

        bool IsRightArrowActive(Vector2 position)
        {
            return IsHorizontalActive() && position.x < 1.0f;
        }

        bool IsHorizontalActive()
        {
            return _scrollRect.content != null
                && _scrollRect.horizontal
                && _scrollRect.content.rect.width > GetComponent<RectTransform>().rect.width;
        }
    }
}
