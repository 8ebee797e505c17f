/*
 * Holds the scene references the talk popup action uses: background selector, message window with
 * name labels and arrow, a click button, text animator and character image.
 */
using Brirezo.Components.UI;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class Event17083101TalkPopupView : Brirezo.Core.View
    {
        public ImageSelector Bg;

        public GameObject MessageWindowRoot;

        public Text WindowName;

        public Text WindowHonerName;

        public BathArrow WindowArrow;

        public Button m_clickableArea;

        public TextAnimator m_textAnimator;

        public UnityEngine.UI.Image CharaFullImage;

        /// <summary>
        /// Reads the text animator's current text directly.
        /// </summary>
        public string text
        {
            get { return m_textAnimator.text; }
        }
    }
}
