/*
 * Fills the header from a UserStatus: level text, company name, experience bar and a row of effect
 * icons. Initialize and SetEffects set up the display, and ChangeCompanyName refreshes only the
 * name. Initialize_isPostEffect and SetEffects_isPostEffect are another display path that lists
 * type-102 effects first and reports whether any exist. The status button opens a popup that lists
 * the effects.
 */
using System.Linq;
using System.Collections.Generic;
using Or.DI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Core;
using Brirezo.Helpers;

namespace Brirezo.Views.Mypage
{
	public class HeaderMenu : MonoBehaviour
	{
		public string	s = "さんの会社";

		public Text	level;
		public Text	companyName;
		public Button statusButton;
		public GameObject effects;
		public Image[] effectIcons;
		public RectTransform bar;
		public Button companyButton;
		
		/// <summary>
		/// Set on the first Initialize_isPostEffect call so the status button listener is added
		/// only once, however many times that method runs.
		/// </summary>
		private bool firstInitialize = false;

		public void Initialize(UserStatus status, int _effectType = 0)
		{
			if(level != null) {
				level.text = status.level.ToString();
			}
			if(companyName != null) {
				// Before a rename, the name shown is the nickname followed by a fixed suffix;
				// after a rename, the stored company name is used.
				companyName.text = status.isRenamed == false ? string.Format("{0}さんの会社", status.nickName) : status.companyName;
			}

			SetEffects(status, _effectType);

			if(bar != null) {
				// The bar shows progress through the current level. With exp 150, startExp 100 and
				// nextExp 300, rate is 50/200 = 0.25, so the bar's x scale becomes 0.25 after
				// rounding to four places, with midpoints rounded away from zero.
				double rate = ((double)status.exp - (double)status.startExp) / ((double)status.nextExp - (double)status.startExp);
				bar.localScale = new Vector3((float)System.Math.Round(rate, 4, System.MidpointRounding.AwayFromZero), 1f, 1f);
			}
		}
		
		public void SetEffects(UserStatus status, int _effectType = 0)
		{
			if(status.effects.Count == 0) {
				this.effects.SetActive(false);
				return;
			}

			this.effects.SetActive(true);
			// Only effects with a non-empty image_name get icons. If none qualify, the container
			// stays active and the icons keep their previous state.
			var effectItemList = status.effects.Where(i => !string.IsNullOrEmpty(i["image_name"].ToString())).ToList();
			if(effectItemList.Count == 0) {
				return;
			}
			// Icons are filled in list order and any extra icons are hidden. With two effects and
			// three icons, icons 0 and 1 load images and icon 2 is turned off.
			for(int i = 0; i < this.effectIcons.Length; i++) {
				if(effectItemList.Count > i) {
					var effectItem = (JsonDictionary)effectItemList[i];
					this.effectIcons[i].gameObject.SetActive(true);
					this.effectIcons[i].GetComponent<ImageLazyLoader>().Load(ImageHelper.GetHeaderItemIconPath((string)effectItem["image_name"]));
				}else {
					this.effectIcons[i].gameObject.SetActive(false);
				}
			}
		}

		public void ChangeCompanyName(UserStatus status)
		{
			if(companyName != null) {
				companyName.text = status.isRenamed == false ? string.Format("{0}さんの会社", status.nickName) : status.companyName;
			}
		}

		public void OnClickCompanyStatusButton()
		{
			var engine = Container.Get<Engine>();
			var status = engine.user.status;
			// Uses the same filter as SetEffects, so the popup opens only when at least one effect
			// has an image.
			if(status.effects.Count == 0) {
				return;
			}
			var effectItemList = status.effects.Where(i => !string.IsNullOrEmpty(i["image_name"].ToString())).ToList();

			if(effectItemList.Count == 0) {
				return;
			}
			var arg = new TimeLimitItemEffectAction.Args(effectItemList);
			Container.Get<Engine>().dispatcher.AddPopupAction<TimeLimitItemEffectAction>(arg);
		}
#region

	public bool Initialize_isPostEffect(UserStatus status, int _effectType = 0)
	{
		if(firstInitialize == false)
		{
			firstInitialize = true;
			this.statusButton.onClick.AddListener(OnClickCompanyStatusButton);
		}

		var isPost = SetEffects_isPostEffect(status, _effectType);

		return isPost;
	}
		
	public bool SetEffects_isPostEffect(UserStatus status, int _effectType = 0)
	{
		bool isPost = false;
		if (status.effects.Count != 0)
		{
			effects.SetActive(true);
			// Type-102 effects are left out here because effectPostMail adds them separately.
			var effectItemList = status.effects.Where
			(i =>	!string.IsNullOrEmpty(i["image_name"].ToString()) && (int)i["effect_type"] != 102).ToList();

			// Type-102 entries are kept whether or not they have an image_name, and they make the
			// method return true.
			var effectPostMail = status.effects.Where
			(i =>	(int)i["effect_type"] == 102).ToList();

			if(effectPostMail.Count>0) {
				isPost = true;
			}
			
			// Type-102 entries come first. Given [A type 5 with image, B type 102] and two icons,
			// icon 0 shows B and icon 1 shows A.
			var addList = new List<JsonObject>();
			addList.AddRange(effectPostMail);
			addList.AddRange(effectItemList);
			
			if (addList.Count != 0)
			{
				for (int i = 0; i < this.effectIcons.Length; i++)
				{
					if (addList.Count > i)
					{

						var effectItem = (JsonDictionary)addList[i];
						this.effectIcons[i].gameObject.SetActive(true);
						this.effectIcons[i].GetComponent<ImageLazyLoader>().Load(ImageHelper.GetHeaderItemIconPath((string)effectItem["image_name"]));
					}
					else
					{
						this.effectIcons[i].gameObject.SetActive(false);
					}
				}
			}
		}
		else
		{
			effects.SetActive(false);
		}
		return isPost;
	}
#endregion
	}
}
