/*
 * Runs the chat overlay, with CanvasGroupFader doing the fade and its events clearing or hiding
 * the contents. PlayText keeps one pending completion callback. A click skips a running text
 * animation or, once the text has ended, runs that callback; autoPlay runs it as soon as the text
 * ends. Characters appear as a sliding, fading standing image or as an instant face icon, and the
 * scenario skip button pauses autoPlay and blocks clicks before raising its event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Components.UI;
using Brirezo.Models;
using Brirezo.Types;
using Brirezo.Helpers;
using Brirezo.Services;
using Or;
using DI = Or.DI;

namespace Brirezo.Components.Battle
{
	[RequireComponent(typeof(CanvasGroupFader))]
	public class ChatUIGroup : MonoBehaviour
	{
		public event Action ScenarioSkipButtonClickEvent;
		private CanvasGroupFader m_fader;
		public Button scenarioSkipButton;
		public bool isShowChat = false;
		public bool isBattle = true;

		public CanvasGroupFader fader
		{get{return (m_fader != null) ? m_fader : m_fader = GetComponent<CanvasGroupFader>();}}

		public void setIsBattle (bool _is_battle){
			isBattle = _is_battle ;
		}

		[SerializeField]private ClickableArea m_clickableArea;
		[SerializeField]private FastforwardButton m_fastforwardButton;
		[SerializeField]private UnityEngine.UI.Image m_characterImage;
		[SerializeField]private UnityEngine.UI.Image m_characterIcon;
		[SerializeField]private Text m_characterName;
		[SerializeField]private Text m_honorName;
		[SerializeField]private TextAnimator m_textAnimator;

		[SerializeField]private GameObject m_arrowIcon;

		/// <summary>
		/// If this is set while no text is animating, turning it on runs the pending callback at
		/// once. During playback, the text's completion handler checks it instead.
		/// </summary>
		private bool m_autoPlay = false;
		public bool autoPlay
		{
			get{return m_autoPlay;}
			set
			{
				m_autoPlay = value;
				if (m_textAnimator.isPlay) return;
				if (m_autoPlay) InvokeCompletePlayText();
			}
		}

		/// <summary>
		/// While true, clicks on the clickable area are ignored. The skip button sets it, and only
		/// this setter can turn it back off.
		/// </summary>
		private bool m_isSkipPop = false;
		public bool isSkipPop
		{
			get{return m_isSkipPop;}
			set
			{
				m_isSkipPop = value;
			}
		}


		public string text
		{
			get{return m_textAnimator.text;}
		}

		/// <summary>
		/// These identify the face on screen: -1 and an empty string mean none, which makes the
		/// next ShowChat call load the art.
		/// </summary>
		private int m_chatCharaId = -1;
		private string m_faceName = string.Empty;
		private float m_characterToX;
		private float m_characterFromX;

		private float m_fadeTime = 0.8f;
		private System.Action m_onCompletePlayText;

		void Start()
		{
			//コールバック
			m_clickableArea.OnClickAsObservable().
			Subscribe(_ => OnClickClickableArea());

			if (scenarioSkipButton != null) {
				scenarioSkipButton.OnClickAsObservable().
				Subscribe (_ => OnClickScenarioSkipButton ());
			}

			// Start must run before the first ShowCharacter, because the slide-in begins 50 units
			// left of the placed x. For example, a placed x of 300 starts the slide at 250.
			m_characterToX = m_characterImage.rectTransform.position.x;
			m_characterFromX = m_characterToX - 50f;

			fader.ShowEvent += OnShow;
			fader.HideEvent += OnHide;
		}

		public void Show(System.Action callback = null)
		{
			// When the chat is already visible, the callback runs at once and neither a fade nor
			// ShowEvent is started.
			if (isShowChat) {
				if(callback != null)
					callback ();
				return;
			}

			if (scenarioSkipButton != null) {
				scenarioSkipButton.interactable = true;
			}

			isShowChat = true;
			fader.Show ( 0.5f ,callback);
		}

		public void Hide()
		{
			if (!isShowChat) {
				return;
			}

			if (scenarioSkipButton != null) {
				scenarioSkipButton.interactable = false;
			}

			isShowChat = false;
			fader.Hide ( 0.5f );

			//キャラ情報リセット
			m_chatCharaId = -1;
			m_faceName = string.Empty;
		}

		//キャラ(立ち絵)をセットする
		public void ShowChatCharacter(int charaId, string charaName, string faceName, string honorName)
		{
			// Reloading is skipped only when the icon is off and the same character and face are
			// requested; otherwise ShowCharacter loads and fades the art again.
			if (!m_characterIcon.enabled && m_chatCharaId == charaId && m_faceName == faceName) {
				m_chatCharaId = charaId;
				m_faceName = faceName;
				return;
			}
			ShowCharacter(charaId, charaName, faceName, honorName);
			m_chatCharaId = charaId;
			m_faceName = faceName;
		}

		//アイコンをセットする
		public void ShowChatFaceIcon(int charaId, string charaName, string faceName, string honorName)
		{
			// This mirrors ShowChatCharacter: the icon is kept when the standing image is off and
			// both the character and the face match.
			if (!m_characterImage.enabled && m_chatCharaId == charaId && m_faceName == faceName) {
				m_chatCharaId = charaId;
				m_faceName = faceName;
				return;
			}
			ShowFaceIcon(charaId, charaName, faceName, honorName);
			m_chatCharaId = charaId;
			m_faceName = faceName;
		}

		//立ち絵非表示
		public void ChatBlank(string cardName = "", string honorName = "")
		{
			m_characterImage.enabled = false;
			m_characterIcon.enabled = false;
			m_faceName = string.Empty;

			if(string.IsNullOrEmpty (cardName)) {
				// 名前が空文字の場合は、空にして抜ける(バトル中の見方ユニットはセットしないように変更)
				m_characterName.text = string.Empty;
			} else {
				// 空でないとき
				m_characterName.text = cardName;
			}

			if(string.IsNullOrEmpty (honorName)) {
				// 名前が空文字の場合は、消して返す
				m_honorName.text = string.Empty;
			} else {
				// 空でないとき
				m_honorName.text = honorName;
			}
		}

		//テキストを表示する
		public void PlayText(string text, System.Action callbackOnce = null)
		{
			// This replaces any callback that is still pending. The animator's completion handler
			// runs it only when autoPlay is on; otherwise the next click does.
			m_onCompletePlayText = callbackOnce;
			m_textAnimator.Play(text, () =>
			{
				if (autoPlay)
					InvokeCompletePlayText ();
			});
		}

		public void PlayTextImmediate(string text)
		{
			m_textAnimator.PlayImmediate(text);
		}

		//キャラの色
		public void SetColorMatrix(Matrix4x4 matrix)
		{
			// The chained assignment gives the image and the icon the same matrix, so both need a
			// UIColorMatrix component.
			m_characterImage.GetComponent<UIColorMatrix>().colorMatrix = 
			m_characterIcon.GetComponent<UIColorMatrix>().colorMatrix = matrix;
		}

		#region private methods

		private void ShowCharacter(int charaId, string characterName, string faceName, string honorName)
		{
			var assetLoader = DI.Container.Get<AssetLoadService>();

			if (!string.IsNullOrEmpty(honorName)) {
				m_honorName.text = honorName;
				m_honorName.gameObject.SetActive (true);
			} else {
				m_honorName.gameObject.SetActive (false);
			}

			m_characterName.text = characterName;
			m_characterIcon.enabled = false;
			m_characterImage.enabled = true;

			ResetCharacterImage();

			//キャラ情報はファイル名で構成されている
			m_characterImage.sprite = assetLoader.LoadBundleAsset<Sprite>
				(ImageHelper.GetCharaChatFullPath(charaId, faceName));

			// fade
			iTween.ValueTo(gameObject,
				iTween.Hash("from", 0f, "to", 1f, "time", m_fadeTime, "easetype", iTween.EaseType.easeOutQuint,
					"onupdate", "OnUpdateShowCharacter"));
		}

		private void ShowFaceIcon(int charaId, string characterName, string faceName, string honorName)
		{
			var assetLoader = DI.Container.Get<AssetLoadService>();

			if (!string.IsNullOrEmpty(honorName)) {
				m_honorName.text = honorName;
				m_honorName.gameObject.SetActive (true);
			} else {
				m_honorName.gameObject.SetActive (false);
			}
			m_characterName.text = characterName;

			m_characterIcon.enabled = true;
			m_characterIcon.sprite = assetLoader.LoadBundleAsset<Sprite>
				(ImageHelper.GetCharaChatIconPath(charaId, faceName));
			m_characterImage.enabled = false;
		}

		private void OnShow()
		{
			// Parent objects are notified only in battle mode. The contents are cleared as the
			// fade starts, so old text is not shown.
			if (isBattle) {
				SendMessageUpwards ("OnChatUIShow");
			}
			m_clickableArea.Show();

			m_characterImage.enabled = false;
			m_characterIcon.enabled = false;

			m_honorName.text = string.Empty;
			m_characterName.text = string.Empty;
			m_textAnimator.Clear();

			m_arrowIcon.SetActive(true);
		}

		private void OnHide()
		{
			if (isBattle) {
				SendMessageUpwards ("OnChatUIHide");
			}
			m_clickableArea.Hide();

			m_arrowIcon.SetActive(false);
		}

		private void OnClickClickableArea()
		{
			// While a scenario skip is pending, clicks do nothing. A click during playback jumps
			// to the full text and continues only with autoPlay on; a later click runs the
			// callback.
			if(!m_isSkipPop)
			{
				if(m_textAnimator.isPlay)
					m_textAnimator.Skip( () =>
					{
						if (autoPlay) InvokeCompletePlayText();
					});
				else
					InvokeCompletePlayText();
			}

		}

		#region ここからスキップをかける処理
		//スキップが押された

		private bool m_oldAutoPlay;

		private void OnClickScenarioSkipButton()
		{
			// This acts only when there is a listener and a pending text callback. autoPlay is
			// stashed and cleared and clicks are blocked before the event is raised.
			if (ScenarioSkipButtonClickEvent != null &&
				m_onCompletePlayText != null) {

				m_oldAutoPlay = m_autoPlay;
				m_autoPlay = false;

				m_isSkipPop = true;

				ScenarioSkipButtonClickEvent ();
			}
		}

		/// <summary>
		/// Restores the stashed autoPlay directly, bypassing the setter, so the pending callback is
		/// not run and m_isSkipPop stays set.
		/// </summary>
		public void OnCompleteScenarioSkipCancel ()
		{
			m_autoPlay = m_oldAutoPlay;
		}
		#endregion
		#endregion

		#region Unity iTween
		//timeFromからtimeToの値をonUpdateで指定したメソッドに定期的に送信
		void OnUpdateShowCharacter(float v)
		{
			// v runs from 0 to 1 with easeOutQuint. For example, v = 0.5 gives alpha 0.5 and x =
			// 275 on a slide from 250 to 300.
			m_characterImage.color = new Color(1f, 1f, 1f, v);

			var pos = m_characterImage.rectTransform.position;
			var x = Mathf.Lerp(m_characterFromX, m_characterToX, v);
			m_characterImage.rectTransform.position = new Vector3(x, pos.y, pos.z);
		}

		#endregion

		#region Private methods
		private void InvokeCompletePlayText()
		{
			// The callback is cleared after it runs, so a later click or autoPlay cannot run it
			// twice.
			if (m_onCompletePlayText != null)
				m_onCompletePlayText();

			m_onCompletePlayText = null;
		}

		private void ResetCharacterImage()
		{
			m_characterImage.color = Color.clear;

			var pos = m_characterImage.rectTransform.position;
			m_characterImage.rectTransform.position = new Vector3(m_characterFromX, pos.y, pos.z);
		}
		#endregion
	}


}
