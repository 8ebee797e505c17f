/*
 * Shows one bath slot card in one of two states. A card already bathing is dimmed and shows a
 * countdown of the time left. A card picked to be sent in is shown with its remove button enabled.
 * Initialize fills the card from server data and arms the countdown through m_startTime, and
 * Update advances m_timer and refreshes the label. SetBathCard and RemoveBathCard switch to the
 * picked and empty states. Clicking remove raises ClickBathInCardRemoveEvent with this card for
 * the owner to act on.
 */
using UnityEngine;
using Or.Serialization;
using UnityEngine.UI;
using System;
using Or;
using Brirezo.Helpers;
using UniRx;

namespace Brirezo.Views.Event16102801
{
	public class Event16102801BathInCard : MonoBehaviour
	{
		public Button removeButton;
		public GameObject cardObj;
		public ImageLazyLoader icon;
		public GameObject option;
		public Text bathingCounter;
		public Event16102801UnitBasicStatus unitStatus;
		/// <summary>
		/// Set true only by Initialize with a bathing card; SetBathCard and RemoveBathCard clear
		/// it.
		/// </summary>
		public bool initialized;
		public Image frame;

		private JsonDictionary m_bathingCard;
		private float m_timer = 0.0f;
		private float m_startTime = 0.0f;
		/// <summary>
		/// Dim grey applied to every child image and text of a bathing card, and to the frame.
		/// </summary>
		private Color m_interactableColor = new Color(0.4f, 0.4f, 0.4f, 1.0f);

		public event Action<Event16102801BathInCard> ClickBathInCardRemoveEvent;

		public JsonDictionary bathingCard
		{
			get { return m_bathingCard; }
		}

		void Start()
		{
			removeButton.OnClickAsObservable().Subscribe(_ => OnClickRemoveButton());
		}

		void OnClickRemoveButton() {
			if(ClickBathInCardRemoveEvent != null) {
				ClickBathInCardRemoveEvent(this);
			}
		}

		//入浴中の親カードを登録
		public Coroutine Initialize( JsonDictionary bathingCard )
		{
			// A null card makes an empty slot: the countdown stops, the card is hidden, and the
			// remove button stays off.
			m_bathingCard = bathingCard;
			removeButton.interactable = false;

			if(bathingCard == null) {
				m_timer = 0.0f;
				m_startTime = 0.0f;
				cardObj.SetActive(false);
				return null;
			}
			cardObj.SetActive(true);

			icon.Load(ImageHelper.GetCharaIconPath((int)m_bathingCard["card_id"]));
			unitStatus.Initialize(m_bathingCard);
			option.SetActive(true);

			// The data must hold card_id and bathing_rest_time_sec. A rest time above zero shows
			// the time left; zero or less shows the finished label.
			if((int)m_bathingCard["bathing_rest_time_sec"] > 0) {
				bathingCounter.text = "入浴中 残り" + GetTime( (float)m_bathingCard["bathing_rest_time_sec"]);
			} else {
				bathingCounter.text = "入浴完了";
			}

			//カードUIの明暗を変える
			Image[] images = cardObj.GetComponentsInChildren<Image>();
			foreach(Image image in images) {
				image.color = m_interactableColor;
			}
			Text[] text = cardObj.GetComponentsInChildren<Text>();
			foreach(Text tex in text) {
				tex.color = m_interactableColor;
			}
			frame.color = m_interactableColor;

			// m_startTime acts only as a running flag; any positive value lets Update count.
			m_startTime = Time.deltaTime;

			initialized = true;

			return null;
		}

		void Update()
		{
			if(m_startTime <= 0.0f) return;

			m_timer += Time.deltaTime;
			// The label refreshes only on frames where the elapsed time is within 0.04 s of a
			// whole minute (0, 60, 120 s and so on). The time left is worked out each time as the
			// stored rest time minus the elapsed time.
			if(m_timer % 60.0f <= 0.04f) {
				float seconds = (float)m_bathingCard["bathing_rest_time_sec"] - m_timer;
				if(seconds > 0.0f) {
					bathingCounter.text = "入浴中 残り" + GetTime(seconds);
				} else {
					bathingCounter.text = "入浴完了";
					// When time runs out the countdown stops and the label stays on finished.
					m_timer = 0.0f;
					m_startTime = 0.0f;
				}
			}
		}

		//入浴させるカードを設定
		public Coroutine SetBathCard(JsonDictionary selectBathInCard)
		{
			m_bathingCard = selectBathInCard;
			cardObj.SetActive(true);
			// A picked card hides the option area and enables remove, so the owner can take it
			// back out.
			option.SetActive(false);

			icon.Load(ImageHelper.GetCharaIconPath((int)m_bathingCard["card_id"]));
			unitStatus.Initialize(m_bathingCard);
			initialized = false;
			removeButton.interactable = true;
			return null;
		}

		//入浴させるカードのセットを解除
		public void RemoveBathCard()
		{
			m_bathingCard = null;
			m_timer = 0.0f;
			m_startTime = 0.0f;
			initialized = false;
			removeButton.interactable = false;

			cardObj.SetActive(false);
		}

		private string GetTime( float sec )
		{
			// Zero or less also stops the countdown, since the caller sees the finished label.
			if(sec <= 0.0f) {
				m_startTime = 0.0f;
				return "入浴完了";
			}

			// Hours are rounded down and minutes up, with 60 minutes carried into the hour. For
			// example, 125 s gives "3分", 3900 s gives "1時間05分", and 3599 s gives "1時間00分".
			int hour = Mathf.FloorToInt(sec / 60 / 60);
			int min = Mathf.CeilToInt(sec / 60 % 60);
			if(min == 60) {
				hour++;
				min = 0;
			}
			if(hour == 0) {
				return min + "分";
			} else {
				if(min < 10) {
					return hour + "時間0" + min + "分";
				} else {
					return hour + "時間" + min + "分";
				}
			}
		}
	}
}
