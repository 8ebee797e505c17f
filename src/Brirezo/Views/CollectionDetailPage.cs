/*
 * Shows one card in the detail slider. SetCard fills the texts, job display, sign, voice-stone and
 * gift icons, builds the photo path list and resets the two photo frames. The frames alternate:
 * the front shows the current path and the back preloads the next. A change tap slides the front
 * out, brings the back forward, swaps their roles and loads the following path into the new back
 * frame. Sign, gift and photo-scale taps are passed up as events carrying the card or the current
 * photo path, and the voice button plays a random entry from the card's voice list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Queries;
using Brirezo.Types;
using Or;
using Or.UI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using DI = Or.DI;

namespace Brirezo.Views
{
	public class CollectionDetailPage : MonoBehaviour
	{
		public NumericText cardNumber;
		public Text honorName;
		public Text cardName;
		public ImageSelector jobBackground;
		public Text jobName;
		public JobIcon jobIcon;
		public JobRankStars jobRankStars;
		public ImageLazyLoader signImageLoader;
		public Text illustrator;
		public Text voiceActor;
		public Text description;
		public Text flavorText;
		public ImageSelector voiceStoneIconSelector;
		public ImageSelector giftIconSelector;
		public Button giftButton;
		public Button voiceButton;
		public ImageLazyLoader ImageLoaderPhoto1;
		public ImageLazyLoader ImageLoaderPhoto2;
		public CollectionDetailPhoto DetailPhoto1;
		public CollectionDetailPhoto DetailPhoto2;
		public PhotoIndicator photoIndicator;
		public Button photoScaleButton;
		public Button photoChangeButton;
		public Button signScaleButton;

		public event System.Action<string> PhotoScaleEvent;
		public event System.Action<JsonObject> SignScaleEvent;
		public event System.Action<JsonObject> OpenGiftsEvent;

		/// <summary>
		/// -1 before any card is set, otherwise the card's card_no.
		/// </summary>
		public int cardNo { get { return _card == null ? -1 : (int)_card["card_no"]; } }

		public GameObject cardExNumber;
		public GameObject numberGroup;
		public RectTransform nameGroup;

		/// <summary>
		/// Photo paths in display order, two per image set, indexed by photoIndicator.currentIndex.
		/// </summary>
		private List<string> _photoAssetPathes = new List<string>();
		private JsonObject _card;
		/// <summary>
		/// Local positions of the front and back slots, taken at Start. The frames swap roles
		/// during animation, but these slots stay fixed.
		/// </summary>
		private Vector3 _frontPosition;
		private Vector3 _backPosition;
		private CollectionDetailPhoto _frontPhoto;
		private CollectionDetailPhoto _backPhoto;
		/// <summary>
		/// Set when the change animation starts and cleared only when the incoming frame reaches
		/// the front slot. Taps in between are ignored.
		/// </summary>
		private bool _isPhotoAnimating;
		
		private string[] m_voiceKeys;

		private void Start()
		{
			signScaleButton.onClick.AddListener(OnSignScaleButtonClick);
			giftButton.onClick.AddListener(OnGiftButtonClisk);
			
			photoScaleButton.onClick.AddListener(OnPhotoScaleButtonClick);
			photoChangeButton.onClick.AddListener(OnPhotoChangeButtonClick);
			
			// ボイスボタンクリック
			voiceButton.onClick.AddListener(OnClickVoiceButton);

			// DetailPhoto1 defines the front slot and DetailPhoto2 the back slot.
			_frontPosition = DetailPhoto1.transform.localPosition;
			_backPosition = DetailPhoto2.transform.localPosition;
			_frontPhoto = DetailPhoto1;
			_backPhoto = DetailPhoto2;
		}

		private void OnSignScaleButtonClick()
		{
			if(SignScaleEvent != null)
				SignScaleEvent(_card);
		}

		private void OnGiftButtonClisk()
		{
			if(OpenGiftsEvent != null)
				OpenGiftsEvent(_card);
		}

		private void OnPhotoScaleButtonClick()
		{
			if(PhotoScaleEvent != null)
				PhotoScaleEvent(_photoAssetPathes[photoIndicator.currentIndex]);
		}
		
		private void OnPhotoChangeButtonClick()
		{
			StartPhotoAnimation();
			
			NameResize();
		}
		
		private void OnClickVoiceButton()
		{
			DI.Container.Get<SoundService>().Voice.Stop ();

			// The int overload of Random.Range excludes its upper bound, so for a non-empty voice
			// list the index stays inside the array.
			int randomValue = UnityEngine.Random.Range(0, m_voiceKeys.Length);
			DI.Container.Get<SoundService>().Voice.Play ((int)_card["card_id"], m_voiceKeys[randomValue],true);
		}

		private void StartPhotoAnimation()
		{
			if(_isPhotoAnimating)
				return;
			
			// First stage moves the front frame past the back slot by 1.5 times the front-to-back
			// offset. With the front at (0,0,0) and the back at (10,0,0), the target is (25,0,0).
			// When it ends, iTween calls OnPhotoChangePreanimationEnd on this object by name.
			iTween.MoveTo(_frontPhoto.gameObject, iTween.Hash(
				"position", _backPosition + (_backPosition - _frontPosition) * 1.5f,
				"time", 0.25f,
				"easetype", "linear",
				"oncompletetarget", gameObject,
				"oncomplete", "OnPhotoChangePreanimationEnd",
				"islocal", true));
			_isPhotoAnimating = true;
		}

		private void OnPhotoChangePreanimationEnd()
		{
			// Second stage: the old front settles into the back slot, and the old back moves to
			// the front slot while fading in from 0.2 alpha. Only the 0.25 second move reports
			// completion, and that clears the animating flag.
			iTween.MoveTo(_frontPhoto.gameObject, iTween.Hash(
				"position", _backPosition,
				"time", 0.22f,
				"easetype", "linear",
				"islocal", true));
			
			iTween.MoveTo(_backPhoto.gameObject, iTween.Hash(
				"position", _frontPosition,
				"time", 0.25f,
				"easetype", "linear",
				"oncompletetarget", gameObject,
				"oncomplete", "OnPhotoChangeProanimationEnd",
				"islocal", true));
			
			iTween.FadeFrom(_backPhoto.imageLoader.gameObject, iTween.Hash(
				"alpha", 0.2f,
				"time", 0.15f,
				"easetype", "linear"));
			
			// Last in sibling order draws the incoming frame above the outgoing one.
			_backPhoto.transform.SetAsLastSibling();
			
			// The order matters. The indicator advances, the roles swap, and then SetNextPhoto
			// reads the new index to load the following path into the frame that is now at the
			// back.
			photoIndicator.Next();
			SwapPhotos();
			SetNextPhoto();
		}

		private void SwapPhotos()
		{
			var bufPhoto = _frontPhoto;
			_frontPhoto = _backPhoto;
			_backPhoto = bufPhoto;
		}

		private void SetNextPhoto()
		{
			// Wraps to the start. With 4 paths and currentIndex 3, (3+1)%4=0 loads the first path.
			string assetPath = _photoAssetPathes[(photoIndicator.currentIndex + 1) % _photoAssetPathes.Count];
			_backPhoto.imageLoader.Load(assetPath);
		}

		private void OnPhotoChangeProanimationEnd()
		{
			_isPhotoAnimating = false;
		}

		public void SetCard(JsonObject card)
		{
			// Setting the card number the page already shows returns early, so its photo position
			// and animation state are kept.
			if(_card != null && (int)_card["card_no"] == (int)card["card_no"])
				return;
			
			_card = card;
			
			cardNumber.number = card["card_no"];
			honorName.text = string.Empty;

			// A card whose extra value is 2 or more hides the number group.
			if (card.dictionary.ContainsKey("extra") && (int)card.dictionary["extra"] >= 2)
			{
				numberGroup.SetActive(false);
			}

			if(card.dictionary.ContainsKey("honor_name") && !string.IsNullOrEmpty(card["honor_name"]))
			{
				// 称号付きキャラクターの場合
				honorName.text = card["honor_name"];
				honorName.gameObject.SetActive(true);
				cardExNumber.SetActive(true);
			}
			else
			{
				// 称号無しキャラクターの場合
				honorName.gameObject.SetActive(false);
				cardExNumber.SetActive(false);
			}
			
			cardName.text = string.Empty;
			cardName.text = card["fullname"];

			// Runs after both names are set, because NameResize reads the text of cardName and
			// honorName.
			NameResize ();
			
			jobBackground.selectedKey = card["job_id"];
			// The job name comes from the master Jobs row matching both job_id and base_job_rank.
			jobName.text = DI.Container.Get<MasterService>().Get<Jobs>().rows.Find(row => { return row.jobId == (int)(card["job_id"]) && row.jobRank == (int)card["base_job_rank"]; }).jobName;

			jobIcon.Initialize((int)card["job_id"]);
			jobRankStars.Refresh(card["base_job_rank"], card["max_job_rank"]);
			signImageLoader.Load(ImageHelper.GetCharaSignPath(card["card_id"]));
			
			illustrator.text = card["illustrator"];
			voiceActor.text = card["voice_actor"];
			description.text = card["description"];
			flavorText.text = card["flavor_text"];
			
			voiceStoneIconSelector.selectedKey = CollectionUtility.HasVoiceStone((JsonDictionary)card) ? "on" : "off";
			giftButton.interactable = CollectionUtility.HasGifts((JsonDictionary)card);
			// The gift icon follows the button's interactable state, which was just set from
			// HasGifts.
			giftIconSelector.selectedKey = giftButton.interactable ? "on" : "off";
			
			// SetupPhotoImages loads paths 0 and 1 into the frames, and ResetPhotosAnimation then
			// puts DetailPhoto1 in front to match.
			SetupPhotoImages(card);
			ResetPhotosAnimation();
			
			SetVoiceKeys ();
		}

		/// <summary>
		/// 名前文字数によるリサイズ
		/// </summary>
		public void NameResize()
		{
			// GetComponentInChildren checks the object itself first, so this is cardName's own
			// RectTransform. Only the x scale changes. With an honor name, names of 13 to 17
			// characters shrink in 0.05 steps from 0.9 to 0.7; for example, 15 characters gives
			// 0.8. Names of 18 or more characters get 0.6. Without an honor name, only 18 or more
			// characters shrink, to 0.9. Any other length resets to 1.
			RectTransform cardNameRectTransform = cardName.gameObject.GetComponentInChildren<RectTransform> ();
			// 文字数取得
			string chara_tex = cardName.text;
			
			if(honorName.text != string.Empty && honorName.text != null)
			{
				if (chara_tex.Length == 13) {
					cardNameRectTransform.localScale = new Vector3 (0.9f, 1f, 1f);
				} else if (chara_tex.Length == 14) {
					cardNameRectTransform.localScale = new Vector3 (0.85f, 1f, 1f);
				} else if (chara_tex.Length == 15) {
					cardNameRectTransform.localScale = new Vector3 (0.8f, 1f, 1f);
				} else if (chara_tex.Length == 16) {
					cardNameRectTransform.localScale = new Vector3 (0.75f, 1f, 1f);
				} else if (chara_tex.Length == 17) {
					cardNameRectTransform.localScale = new Vector3 (0.7f, 1f, 1f);
				} else if (chara_tex.Length >= 18) {
					cardNameRectTransform.localScale = new Vector3 (0.6f, 1f, 1f);
				} else {
					cardNameRectTransform.localScale = new Vector3 (1f, 1f, 1f);
				}

			} else {
				if (chara_tex.Length >= 18) {
					cardNameRectTransform.localScale = new Vector3 (0.9f, 1f, 1f);
				} else {
					cardNameRectTransform.localScale = new Vector3 (1f, 1f, 1f);
				}
			}
		}

		private void SetVoiceKeys() 
		{
			// Copies the card's voices collection into the string array that OnClickVoiceButton
			// picks from.
			JsonCollection list = (JsonCollection)_card["voices"];
			m_voiceKeys = new string[list.Count];
			
			for (int i = 0; i < list.Count; i++) 
			{
				m_voiceKeys [i] = list [i];
			}
		}

		private void SetupPhotoImages(JsonObject card)
		{
			_photoAssetPathes.Clear();
			
			var cardId = card["card_id"];

			// Damaged images are added only when has_died is 1 and the configured age requirement
			// is not EVERYONE.
			bool hasDied = ((int)card["has_died"] == 1 && DI.Container.Get<Engine>().config.general.AGE_REQUIREMENTS != AgeRequirements.EVERYONE);
			
			System.Action<int> addPathFunc = (i) => 
			{
				_photoAssetPathes.Add(ImageHelper.GetCharaFullPath(i));
				_photoAssetPathes.Add(ImageHelper.GetCharaCollectionPath(i));
			};

			System.Action<int> addDamagedPathFunc = (i) =>
			{
				_photoAssetPathes.Add(ImageHelper.GetCharaDamagedFullPath(i));
				_photoAssetPathes.Add(ImageHelper.GetCharaCollectionDamagedPath(i));
			};
			
			// Each image set adds a full path and then a collection path. The card's own set comes
			// first, then its damaged set, then each expand image with its optional damaged set.
			// With one expand image, hasDied true and exists_damaged 1, the list holds 8 paths.
			addPathFunc((int)cardId);

			if(hasDied)
			{
				addDamagedPathFunc((int)cardId);
			}
			
			card["expand_images"].collection.ForEach (i => {
				// An expand image's card id is the text before the first underscore in img_dir,
				// parsed as an integer.
				int expandCardId = int.Parse (i["img_dir"].ToString ().Split ('_') [0]);
				addPathFunc (expandCardId);
				
				if(hasDied && (int)i["exists_damaged"] == 1)
				{
					addDamagedPathFunc(expandCardId);
				}
			});
			
			// Front starts on path 0 and back on path 1, matching the currentIndex + 1 rule of
			// SetNextPhoto when the index is 0.
			ImageLoaderPhoto1.Load(_photoAssetPathes[0]);
			ImageLoaderPhoto2.Load(_photoAssetPathes[1]);
			
			photoIndicator.Rebuild(_photoAssetPathes.Count);
		}

		private void ResetPhotosAnimation()
		{
			// Puts DetailPhoto1 back on top in the front slot and DetailPhoto2 in the back slot.
			DetailPhoto1.transform.SetAsLastSibling();
			_frontPhoto = DetailPhoto1;
			_frontPhoto.transform.localPosition = _frontPosition;
			_backPhoto = DetailPhoto2;
			_backPhoto.transform.localPosition = _backPosition;
		}

		/// <summary>
		/// Shares its name with the event string that CollectionGift15021402Action broadcasts when
		/// it closes. It reloads the sign and both frames for the current and next paths.
		/// </summary>
		public void OnCollectionGiftRemove()
		{
			signImageLoader.Load(ImageHelper.GetCharaSignPath(_card["card_id"]));
			
			string assetFrontPath = _photoAssetPathes[photoIndicator.currentIndex % _photoAssetPathes.Count];
			_frontPhoto.imageLoader.Load(assetFrontPath);
			
			string assetBackPath = _photoAssetPathes[(photoIndicator.currentIndex + 1) % _photoAssetPathes.Count];
			_backPhoto.imageLoader.Load(assetBackPath);
		}
	}
}
