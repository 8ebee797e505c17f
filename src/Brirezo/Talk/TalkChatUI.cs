/*
 * Drives the talk dialogue box. A CanvasGroupFader fades the panel in and out, the speaker appears
 * either as a full character image that slides and fades in or as a small face icon, and a
 * TextAnimator types out each line. PlayText stores a one-shot callback. It fires when the reader
 * clicks after the text is complete, or as soon as the text completes while autoPlay is on. Start
 * must run before any character is shown, because it captures the resting X used by the slide-in.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using UniRx;
using Or.DI;
using Brirezo.Components.Battle;
using Brirezo.Components.UI;
using Brirezo.Services;
using Brirezo.Helpers;

namespace Brirezo.Talk
{
    [RequireComponent(typeof(CanvasGroupFader))]
    public class TalkChatUI : MonoBehaviour
    {
        private CanvasGroupFader m_fader = null;
        /// <summary>
        /// When true, OnShow and OnHide notify parent objects through SendMessageUpwards; when
        /// false, no message is sent.
        /// </summary>
        public bool isBattle = true;

        [SerializeField]
        private ClickableArea m_clickableArea = null;
        [SerializeField]
        private FastforwardButton m_fastforwardButton = null;
        [SerializeField]
        private UnityEngine.UI.Image m_characterImage = null;
        [SerializeField]
        private UnityEngine.UI.Image m_characterIcon = null;
        [SerializeField]
        private Text m_characterName = null;
        [SerializeField]
        private Text m_honorName = null;
        [SerializeField]
        private TextAnimator m_textAnimator = null;
        [SerializeField]
        private MessageArrow m_arrowIcon = null;

        /// <summary>
        /// Lazily fetches and caches the CanvasGroupFader that RequireComponent places on this
        /// object.
        /// </summary>
        public CanvasGroupFader fader
            { get { return m_fader != null ? m_fader : m_fader = GetComponent<CanvasGroupFader>(); } }
        public void setIsBattle(bool _is_battle)
        { isBattle = _is_battle; }
        /// <summary>
        /// Records whether Show was last requested, not whether the fade has finished, so a
        /// repeated Show or Hide returns early.
        /// </summary>
        public bool isShowChat = false;

        private bool m_autoPlay = false;
        public bool autoPlay
        {
            get { return m_autoPlay; }
            // Turning autoPlay off cancels nothing. While text is still animating, the completion
            // handler set in PlayText does the advancing instead of this setter.
            set
            {
                m_autoPlay = value;

                // オートモードON時に文章表示が完了していたら、文字送り処理を呼ぶ
                if (m_textAnimator.isPlay)
                    return;
                if (m_autoPlay)
                    InvokeCompletePlayText();
            }
        }
        /// <summary>
        /// Speaker id and face of the last character or icon shown; -1 and empty mean none, which
        /// lets the ShowChat methods skip reloading an unchanged speaker.
        /// </summary>
        private int m_chatCharaId = -1;
        private string m_faceName = string.Empty;
        public string text
        { get { return m_textAnimator.text; } }

        /// <summary>
        /// Slide-in path in world position units: To is the resting X read in Start, and From is 50
        /// units to its left.
        /// </summary>
        private float m_characterToX;
        private float m_characterFromX;

        /// <summary>
        /// One-shot callback set by PlayText and cleared by InvokeCompletePlayText after it runs.
        /// </summary>
        private System.Action m_onCompletePlayText = null;

        private float m_fadeTime = 0.8f;

        void Start()
        {
            m_clickableArea.OnClickAsObservable().Subscribe(_ => 
            {
                OnClickClickableArea();
            });

            // The image's laid-out position becomes the target; for example, a resting X of 400
            // gives a slide from 350 to 400.
            m_characterToX = m_characterImage.rectTransform.position.x;
            m_characterFromX = m_characterToX - 50f;

            fader.ShowEvent += OnShow;
            fader.HideEvent += OnHide;
        }

        /// <summary>
        /// If the box is already showing, the callback runs at once instead of after a fade;
        /// otherwise the fader fades in over 0.5 s and receives the callback.
        /// </summary>
        public void Show(System.Action callback = null)
        {
            if (isShowChat)
            {
                if (callback != null)
                    callback();
                return;
            }
            isShowChat = true;
            fader.Show(0.5f, callback);
        }
        public void Hide()
        {
            if (!isShowChat) { return; }
            isShowChat = false;
            fader.Hide(0.5f);
            // Clearing the cached speaker forces the next ShowChatCharacter or ShowChatFaceIcon
            // call to load and animate again.
            m_chatCharaId = -1;
            m_faceName = string.Empty;

        }

        /// <summary>
        /// Reloads and replays the slide-in unless the icon is disabled and the id and face match
        /// the last call; for example, two calls with id 3 and the same face animate only once.
        /// </summary>
        public void ShowChatCharacter(int charaId, string charaName, string faceName, string honorName)
        {
            if (!m_characterIcon.enabled && m_chatCharaId == charaId && m_faceName == faceName)
            {
                m_chatCharaId = charaId;
                m_faceName = faceName;
            }
            else
            {
                ShowCharacter(charaId, charaName, faceName, honorName);
                m_chatCharaId = charaId;
                m_faceName = faceName;
            }
        }
        /// <summary>
        /// Same rule for the icon: it is reloaded unless the full image is disabled and the id and
        /// face match the last call.
        /// </summary>
        public void ShowChatFaceIcon(int charaId, string charaName, string faceName, string honorName)
        {
            if (!m_characterImage.enabled && m_chatCharaId == charaId && m_faceName == faceName)
            {
                m_chatCharaId = charaId;
                m_faceName = faceName;
            }
            else
            {
                ShowFaceIcon(charaId, charaName, faceName, honorName);
                m_chatCharaId = charaId;
                m_faceName = faceName;
            }
        }

        /// <summary>
        /// Hides both speaker graphics and shows only the given name and honor text; null and empty
        /// both leave the labels blank. m_faceName is reset but m_chatCharaId is kept.
        /// </summary>
        public void ChatBlank(string cardName = "", string honorName = "")
        {
            m_characterImage.enabled = false;
            m_characterIcon.enabled = false;
            m_faceName = string.Empty;

            m_honorName.text = string.Empty;
            if (string.IsNullOrEmpty(cardName))
            {
                m_characterName.text = string.Empty;
            }
            else
            {
                m_characterName.text = cardName;
            }

            if (string.IsNullOrEmpty(honorName))
            {
                m_honorName.text = string.Empty;
            }
            else
            {
                m_honorName.text = honorName;
            }
        }
        /// <summary>
        /// A new call replaces any callback still pending from an earlier line. The animator's
        /// completion handler advances only in autoPlay; in manual mode the callback waits for a
        /// click.
        /// </summary>
        public void PlayText(string text, System.Action callbackOnce = null)
        {
            m_onCompletePlayText = callbackOnce;
            m_textAnimator.Play(text,
                () =>
                {
                    if (autoPlay)
                    {
                        InvokeCompletePlayText();
                    }
                });
        }
        /// <summary>
        /// Shows the whole text at once and leaves the pending callback untouched.
        /// </summary>
        public void PlayTextImmediate(string text)
        {
            m_textAnimator.PlayImmediate(text);
        }

        /// <summary>
        /// Both images must carry a UIColorMatrix component; otherwise GetComponent returns null
        /// and the assignment throws.
        /// </summary>
        public void SetColorMatrix(Matrix4x4 matrix)
        {
            m_characterImage.GetComponent<UIColorMatrix>().colorMatrix = matrix;
            m_characterIcon.GetComponent<UIColorMatrix>().colorMatrix = matrix;
        }

        private void ShowCharacter(int charaId, string characterName, string faceName, string honorName)
        {
            var assetLoad = Container.Get<AssetLoadService>();
            if (!string.IsNullOrEmpty(honorName))
            {
                m_honorName.text = honorName;
                m_honorName.gameObject.SetActive(true);
            }
            else m_honorName.gameObject.SetActive(false);
            m_characterName.text = characterName;
            m_characterIcon.enabled = false;
            m_characterImage.enabled = true;
            // Sets the image to transparent at the left end of the path, so the tween below starts
            // from that state.
            ResetCharacterImage();

            m_characterImage.sprite = assetLoad.LoadBundleAsset<Sprite>(ImageHelper.GetCharaChatFullPath(charaId, faceName));
            // iTween drives a value from 0 to 1 over m_fadeTime and calls OnUpdateShowCharacter by
            // name on each update, so that method must keep its name and its single float
            // parameter.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0f,
                "to", 1f,
                "time", m_fadeTime,
                "easetype", iTween.EaseType.easeOutQuint,
                "onupdate", "OnUpdateShowCharacter"));
        }

        private void ShowFaceIcon(int charaId, string characterName, string faceName, string honorName)
        {
            var assetLoad = Container.Get<AssetLoadService>();
            if (!string.IsNullOrEmpty(honorName))
            {
                m_honorName.text = honorName;
                m_honorName.gameObject.SetActive(true);
            }
            else m_honorName.gameObject.SetActive(false);
            m_characterName.text = characterName;
            m_characterIcon.enabled = true;
            m_characterIcon.sprite = assetLoad.LoadBundleAsset<Sprite>(ImageHelper.GetCharaChatIconPath(charaId, faceName));
            m_characterImage.enabled = false;
        }

        private void OnShow()
        {
            if (isBattle) { SendMessageUpwards("OnChatUIShow"); }
            m_clickableArea.Show();

            m_characterImage.enabled = false;
            m_characterIcon.enabled = false;
            m_honorName.text = string.Empty;
            m_characterName.text = string.Empty;
            m_textAnimator.Clear();
            m_arrowIcon.gameObject.SetActive(true);
            m_arrowIcon.Init(true);
        }
        private void OnHide()
        {
            if (isBattle) { SendMessageUpwards("OnChatUIHide"); }
            m_clickableArea.Hide();
            m_arrowIcon.gameObject.SetActive(false);
        }
        /// <summary>
        /// In manual mode advancing takes two clicks: a click while text animates only skips to the
        /// full text, and the next click runs the pending callback. In autoPlay the skip completion
        /// advances at once.
        /// </summary>
        private void OnClickClickableArea()
        {
            if (m_textAnimator.isPlay)
            {
                m_textAnimator.Skip(() =>
                {
                    if (autoPlay)
                    {
                        InvokeCompletePlayText();
                    }
                });
            }
            else
            {
                InvokeCompletePlayText();
            }
        }
        /// <summary>
        /// v runs from 0 to 1 during the tween. Alpha equals v and X is interpolated; for example,
        /// v = 0.5 on a 350-to-400 path gives alpha 0.5 at X 375, with Y and Z kept.
        /// </summary>
        private void OnUpdateShowCharacter(float v)
        {
            m_characterImage.color = new Color(1f, 1f, 1f, v);
            var p = m_characterImage.rectTransform.position;
            var x = Mathf.Lerp(m_characterFromX, m_characterToX, v);
            m_characterImage.rectTransform.position = new Vector3(x, p.y, p.z);
        }

        /// <summary>
        /// Does nothing when no callback is pending, so extra clicks after a line has advanced have
        /// no effect until the next PlayText.
        /// </summary>
        private void InvokeCompletePlayText()
        {
            if (m_onCompletePlayText != null)
            {
                m_onCompletePlayText();
                m_onCompletePlayText = null;
            }
        }

        private void ResetCharacterImage()
        {
            m_characterImage.color = Color.clear;
            var p = m_characterImage.rectTransform.position;
            m_characterImage.rectTransform.position = new Vector3(m_characterFromX, p.y, p.z);
        }
    }
}
