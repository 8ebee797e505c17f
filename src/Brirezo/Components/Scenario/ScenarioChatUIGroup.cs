/*
 * Runs a scenario chat window: it fades a CanvasGroup in and out, shows the speaker as a full
 * image that slides in or as a face icon, and types each line through a TextAnimator. PlayText
 * stores a one-shot completion callback, and that callback runs either on a click after the text
 * has finished or when the WaitText auto-advance delay ends. Every played line is appended to
 * logTextData with the speaker name shown at that moment. Opening the log pauses auto-advance and
 * blocks click-advance through isLogPop. The current character id and face name are remembered so
 * that repeated calls for the same speaker skip reloading the sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using Or.Serialization;


using DI = Or.DI;
using Brirezo.Services;

namespace Brirezo.Components.Scenario
{
    [RequireComponent(typeof(Battle.CanvasGroupFader))]
    public class ScenarioChatUIGroup : MonoBehaviour
    {
        private Battle.CanvasGroupFader m_fader;
        [SerializeField] private Battle.ClickableArea m_clickableArea;
        [SerializeField] private Image m_characterImage;
        [SerializeField] private Image m_characterIcon;
        [SerializeField] private Text m_characterName;
        [SerializeField] private Text m_honorName;
        [SerializeField] private UI.TextAnimator m_textAnimator;
        [SerializeField] private GameObject m_arrowIcon;
        public Button logButton;
        public bool isShowChat = false;

        /// <summary>
        /// The pending auto-advance coroutine, or null; it is stopped before a new one starts so
        /// only one timer is pending.
        /// </summary>
        private Coroutine m_waitText;
        /// <summary>
        /// Auto-advance mode: 0 is off, 1 waits 2 seconds, 2 waits 1 second; any other positive
        /// value completes the line without waiting.
        /// </summary>
        private int m_autoPlay = 0;
        private bool m_isLogPop = false;
        /// <summary>
        /// The current speaker, with -1 and the empty face meaning none; both are reset by Hide so
        /// the next speaker always reloads.
        /// </summary>
        private int m_chatCharaId = -1;
        private string m_faceName = string.Empty;
        /// <summary>
        /// Slide-in end point, taken from the image's world x in Start; the start point is 50 units
        /// to the left of it.
        /// </summary>
        private float m_characterToX;
        private float m_characterFromX;
        private float m_fadeTime = 0.8f;
        /// <summary>
        /// Callback for the current line, run at most once by InvokeCompletePlayText.
        /// </summary>
        private System.Action m_onCompletePlayText;
        /// <summary>
        /// The auto-advance mode saved while the log popup is open.
        /// </summary>
        private int m_oldAutoPlay = 0;
        /// <summary>
        /// Each entry holds the keys card_name and text.
        /// </summary>
        public List<Dictionary<string, string>> logTextData = new List<Dictionary<string, string>>();

        /* events */
        public event System.Action LogButtonClickEvent;
        public event System.Action ClickableAreaClickEvent;

        /// <summary>
        /// When true, OnShow and OnHide notify parent objects through SendMessageUpwards.
        /// </summary>
        public bool isBattle = true;

        /* properties */
        public Battle.CanvasGroupFader fader { get { return m_fader ?? (m_fader = GetComponent<Battle.CanvasGroupFader>()); } }
        public void setIsBattle(bool _is_battle)
        {
            isBattle = _is_battle;
        }
        public int autoPlay
        {
            get { return m_autoPlay; }
            set
            {
                // Any pending timer is dropped. While text is still typing, the PlayText
                // completion handler starts the timer later; otherwise a positive value starts it
                // now for the text already shown.
                m_autoPlay = value;
                if (m_waitText != null) StopCoroutine(m_waitText);
                if (m_textAnimator.isPlay) return;
                if (m_autoPlay > 0)
                {
                    m_waitText = StartCoroutine(WaitText());
                }
            }
        }
        public bool isLogPop
        {
            get { return m_isLogPop; }
            set
            {
                m_isLogPop = value;
            }
        }

        public string text { get { return m_textAnimator.text; } }

        /* events handler */
        void Start()
        {
            m_clickableArea.OnClickAsObservable().Subscribe(_ => OnClickClickableArea());
            if (logButton != null)
            {
                logButton.OnClickAsObservable().Subscribe(_ => OnClickLogButton());
            }

            // The resting and start positions are read once here, so moving the image after Start
            // shifts the slide-in.
            m_characterToX = m_characterImage.rectTransform.position.x;
            m_characterFromX = m_characterToX - 50f;

            // Per-fade setup and cleanup run in OnShow and OnHide when the fader raises these
            // events.
            fader.ShowEvent += OnShow;
            fader.HideEvent += OnHide;
        }

        /* public methods */
        public void Show(System.Action callback = null)
        {
            // If the window is already shown, the callback runs at once and no fade is started.
            if (isShowChat)
            {
                if (callback != null) callback();
                return;
            }

            if (logButton != null)
            {
                logButton.interactable = true;
            }

            isShowChat = true;
            // The fade lasts 0.5 seconds, and the callback is handed to the fader.
            fader.Show(0.5f, callback);
        }

        public void Hide()
        {
            if (!isShowChat)
            {
                return;
            }

            if (logButton != null)
            {
                logButton.interactable = false;
            }

            isShowChat = false;
            fader.Hide(0.5f);
            m_chatCharaId = -1;
            m_faceName = string.Empty;
        }

        public void ShowChatCharacter(int charaId, string charaName, string faceName, string honorName)
        {
            // When the icon is hidden and the speaker and face are unchanged, it returns without
            // reloading the sprite or replaying the slide-in.
            if (!m_characterIcon.enabled && m_chatCharaId == charaId && m_faceName == faceName)
            {
                m_chatCharaId = charaId;
                m_faceName = faceName;
                return;
            }
            ShowCharacter(charaId, charaName, faceName, honorName);
            m_chatCharaId = charaId;
            m_faceName = faceName;
        }
        public void ShowChatFaceIcon(int charaId, string charaName, string faceName, string honorName)
        {
            // The same short-cut as ShowChatCharacter, taken while the full image is hidden.
            if (!m_characterImage.enabled && m_chatCharaId == charaId && m_faceName == faceName)
            {
                m_chatCharaId = charaId;
                m_faceName = faceName;
                return;
            }
            ShowFaceIcon(charaId, charaName, faceName, honorName);
            m_chatCharaId = charaId;
            m_faceName = faceName;
        }

        /* キャラ不明の表記 */
        public void ChatBlank(string cardName = "", string honorName = "")
        {
            // Both images are hidden and the face is cleared, but the character id is kept. The
            // honor label's active state is left as it was, which decides whether SaveLogText
            // includes it.
            m_characterImage.enabled = false;
            m_characterIcon.enabled = false;
            m_faceName = string.Empty;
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

        public void PlayText(string text, System.Action callbackOnce = null)
        {
            // The log takes the name fields as they are now, so the speaker must be set before
            // PlayText for the entry to name the right speaker.
            SaveLogText(text);

            /* OnCompletePlayTextイベントを登録 */
            m_onCompletePlayText = callbackOnce;

            // Runs when typing finishes; with auto-advance on, it restarts the delay timer for
            // this line.
            m_textAnimator.Play(text, () =>
            {
                if (autoPlay > 0)
                {
                    if (m_waitText != null) StopCoroutine(m_waitText);
                    m_waitText = StartCoroutine(WaitText());
                }
            });
        }

        /* ログ保存用メソッド */
        public void SaveLogText(string text)
        {
            var logData = new Dictionary<string, string>();
            // The honor text is included only while its object is active; for example, an active
            // honor "A" and the name "B" give the entry "AB".
            var hText = m_honorName.gameObject.activeSelf ? m_honorName.text.ToString() : string.Empty;
            var cText = m_characterName.text.ToString();
            logData.Add("card_name", hText + cText);
            logData.Add("text", text);
            logTextData.Add(logData);
        }

        public void PlayTextImmediate(string text)
        {
            m_textAnimator.PlayImmediate(text);
        }

        public void SetColorMatrix(Matrix4x4 matrix)
        {
            // Both images must carry a UIColorMatrix component.
            m_characterImage.GetComponent<UI.UIColorMatrix>().colorMatrix = matrix;
            m_characterIcon.GetComponent<UI.UIColorMatrix>().colorMatrix = matrix;
        }

        /* private methods */
        private void ShowCharacter(int charaId, string characterName, string faceName, string honorName)
        {
            var service = DI.Container.Get<AssetLoadService>();

            if (!String.IsNullOrEmpty(honorName))
            {
                m_honorName.text = honorName;
                m_honorName.gameObject.SetActive(true);
            }
            else
            {
                m_honorName.gameObject.SetActive(false);
            }
            m_characterName.text = characterName;
            m_characterIcon.enabled = false;
            m_characterImage.enabled = true;
            // Resetting before the sprite swap makes the new image start transparent at the
            // slide-in start point.
            ResetCharacterImage();
            m_characterImage.sprite = service.LoadBundleAsset<Sprite>(Helpers.ImageHelper.GetCharaChatFullPath(charaId, faceName));

            // iTween calls OnUpdateShowCharacter by name with values from 0 to 1 over m_fadeTime,
            // with an easeOutQuint curve.
            iTween.ValueTo(gameObject, iTween.Hash(
               "from", 0f, "to", 1f, "time", m_fadeTime, "easetype", iTween.EaseType.easeOutQuint, "onupdate", "OnUpdateShowCharacter"
            ));
        }

        private void ShowFaceIcon(int charaId, string characterName, string faceName, string honorName)
        {
            var service = DI.Container.Get<AssetLoadService>();

            if (!String.IsNullOrEmpty(honorName))
            {
                m_honorName.text = honorName;
                m_honorName.gameObject.SetActive(true);
            }
            else
            {
                m_honorName.gameObject.SetActive(false);
            }
            m_characterName.text = characterName;
            m_characterIcon.enabled = true;
            m_characterIcon.sprite = service.LoadBundleAsset<Sprite>(Helpers.ImageHelper.GetCharaChatIconPath(charaId, faceName));
            m_characterImage.enabled = false;
        }

        private void OnShow()
        {
            if (isBattle)
            {
                SendMessageUpwards("OnChatUIShow");
            }

            m_clickableArea.Show();

            // Each show starts with an empty window: no images, no names and no text.
            m_characterImage.enabled = false;
            m_characterIcon.enabled = false;
            m_honorName.text = string.Empty;
            m_characterName.text = string.Empty;
            m_textAnimator.Clear();

            /* 矢印を表示 */
            m_arrowIcon.SetActive(true);
        }

        private void OnHide()
        {
            if (isBattle)
            {
                SendMessageUpwards("OnChatUIHide");
            }

            m_clickableArea.Hide();

            /* 矢印を非表示 */
            m_arrowIcon.SetActive(false);
        }
        
        private void OnClickClickableArea()
        {
            // While the log popup is open, clicks are ignored.
            if (!m_isLogPop)
            {
                // Stopping the timer keeps a late WaitText from completing whatever line is
                // current when it fires.
                if (m_waitText != null) StopCoroutine(m_waitText);
                ClickableAreaClickEvent();

                // The first click on typing text shows it all at once; a click after that
                // completes the line.
                if (m_textAnimator.isPlay)
                {
                    m_textAnimator.Skip();
                }
                else
                {
                    InvokeCompletePlayText();
                }
            }
        }

        /* logボタンクリックイベント */
        private void OnClickLogButton()
        {
            // The log opens only when something listens for it and a line is still waiting for
            // completion.
            if (LogButtonClickEvent != null && m_onCompletePlayText != null)
            {
                m_oldAutoPlay = m_autoPlay;
                // The field is written directly, not through autoPlay, so the setter's timer
                // handling does not run.
                m_autoPlay = 0;
                m_isLogPop = true;
                LogButtonClickEvent();
            }
        }

        /* logポップアップを閉じたときに自動送りを元に戻す */
        public void OnCompleteLogCancel()
        {
            // Restored directly, so no timer starts here. isLogPop is not cleared, so clicks stay
            // ignored until it is set to false through the property.
            m_autoPlay = m_oldAutoPlay;
        }

        private void OnUpdateShowCharacter(float v)
        {
            // Fades and slides together; at v = 0.5 the image is half transparent and 25 units
            // short of its resting x.
            m_characterImage.color = new Color(1, 1, 1, v);
            var current = m_characterImage.rectTransform.position;
            var x = Mathf.Lerp(m_characterFromX, m_characterToX, v);
            m_characterImage.rectTransform.position = new Vector3(x, current.y, current.z);
        }

        IEnumerator WaitText()
        {
            // Modes 1 and 2 wait; other values fall straight through to completion.
            if (m_autoPlay == 1)
            {
                yield return new WaitForSeconds(2.0f);
            }
            else if (m_autoPlay == 2)
            {
                yield return new WaitForSeconds(1.0f);
            }
            InvokeCompletePlayText();
            // Cleared so callers know that no timer is pending.
            m_waitText = null;
        }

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
            // Fully transparent, so the image is invisible until the tween raises its alpha.
            m_characterImage.color = Color.clear;
            var current = m_characterImage.rectTransform.position;
            m_characterImage.rectTransform.position = new Vector3(m_characterFromX, current.y, current.z);
        }
    }
}
