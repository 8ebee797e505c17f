/*
 * Shows a campaign speech balloon when the dispatcher reports a magic shop campaign. Init hides
 * everything, reads the campaign message and sizes the balloon from its length, then starts a
 * coroutine that grows the balloon over a few frames before showing the text. Once the balloon is
 * closed or force-hidden, isShopClicked stops later SetActive_All(true) calls from showing it
 * again for the life of this component.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Or.DI;
using Or.Serialization;
using Brirezo.Services;
using Brirezo.Core;

namespace Brirezo.Components {
	public class MypageCampaignBaloon : MonoBehaviour {
		[SerializeField] GameObject BaloonImage;
		[SerializeField] GameObject BaloonFukidashiImage;
		[SerializeField] Text BaloonText;

		int BaloonDefaultHeight = 46;
		int OverHeight = 24;

		bool isShopClicked;
		JsonDictionary CampainData;

		public void Init() {
			SetActive_All (false);
			Brirezo.Core.Engine engine = Container.Get<Brirezo.Core.Engine> ();
			if (engine.dispatcher.isMagicShopCampaign()) {
				CampainData = engine.dispatcher.getMagicShopCampaignCampainData();
				if (CampainData != null) {

					string massage = string.Empty;
					if (CampainData.ContainsKey ("message")) {
						massage = (string)CampainData ["message"];
					}
					int overBaloonCount = 0;
					if (massage != null && massage != string.Empty) {
						// Integer division drops the remainder, so a 30-character message gives 2
						// extra rows: 46 + 2 × 24 = 94 pixels.
						overBaloonCount = Mathf.FloorToInt ((float)(massage.Length / 13));
					}
					int overBaloonHeight = OverHeight * overBaloonCount;
					int limitHeight = BaloonDefaultHeight + overBaloonHeight;
					BaloonText.text = massage;
					// The coroutine is started by name, so this StopCoroutine and the one in
					// BaloonClose can halt a run that is already in progress.
					StopCoroutine ("BaloonOpenAnimation");
					StartCoroutine ("BaloonOpenAnimation", limitHeight);
				}
			}
		}

		IEnumerator BaloonOpenAnimation(int LimitHeight) {
			bool isAnimation = true;
			int Step = 4;
			RectTransform myRectT = gameObject.GetComponentInChildren<RectTransform>();
			float baloon_height = 0;
			while (isAnimation) {
				yield return new WaitForSeconds (0.01f);
				// The step is integer division, so heights overshoot and get clamped: with 94,
				// steps of 23 give 23, 46, 69 and 92, then 115, which is clamped to 94.
				baloon_height += LimitHeight/Step;
				if (baloon_height >= LimitHeight) {
					baloon_height = LimitHeight;
					isAnimation = false;
				}
				myRectT.sizeDelta = new Vector2 (280f,baloon_height);
				BaloonImage.SetActive (true);
				BaloonFukidashiImage.SetActive (true);
				yield return null;
			}
			bool istextfade = true;
			// The loop body runs once, so the text appears one frame after the balloon reaches
			// full height.
			while (istextfade) {
				istextfade = false;
				yield return null;
			}
			BaloonText.gameObject.SetActive (true);
		}

		public void ForceSetActive_All( bool _isActive ){
			BaloonSetActive (_isActive);
			if (!_isActive) {
				isShopClicked = true;
			}
		}

		public void SetActive_All(bool _isActive) {
			Brirezo.Core.Engine engine = Container.Get<Brirezo.Core.Engine> ();
			if (_isActive) {
				if (engine.dispatcher.isMagicShopCampaign () && !isShopClicked && CampainData != null) {
					BaloonSetActive (_isActive);
				}
			} else {
				BaloonSetActive (_isActive);
			}
		}

		void BaloonSetActive(bool _isActive){
			BaloonFukidashiImage.SetActive(_isActive);
			BaloonImage.SetActive (_isActive);
			BaloonText.gameObject.SetActive (_isActive);
		}

		public void BaloonClose(){
			StopCoroutine ("BaloonOpenAnimation");
			ForceSetActive_All (false);
		}
	}
}
