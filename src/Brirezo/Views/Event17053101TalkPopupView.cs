/*
 * Holds the scene references that Event17053101TalkPopupAction drives: the message window root,
 * speaker icon, name and honor texts, arrow, tap area, typing animator and full-body image. The
 * text property reads the animator's current text.
 */
using Brirezo.Components.UI;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    // キャラクター会話ダイアログのビュークラス、ここに画面要素を持たせておく
    public class Event17053101TalkPopupView : Brirezo.Core.View
    {
        public GameObject       MessageWindowRoot; // メッセージウィンドウ全体.
        public GameObject       WindowIcon;              // メッセージアイコン親.    
        public UnityEngine.UI.Image            WindowIconImage;         // メッセージアイコン画像.
        public Text             WindowName;              // メッセージ送り主の名前.
        public Text             WindowHonerName;              // 称号名前.
        public BathArrow        WindowArrow;             // メッセージの矢印.
        public Button           m_clickableArea;
        public TextAnimator     m_textAnimator; // 一文字ずつ表示させるコンポーネント.
        public UnityEngine.UI.Image CharaFullImage;    // キャラクター立ち絵.

        #region CommonMethod

        /// <summary>
        /// This is a read-only pass-through, so setting text has to go through m_textAnimator.
        /// </summary>
        public string text
        {
            get
            {
                return m_textAnimator.text;
            }
        }

        #endregion
    }
}
