/*
 * Sets up one left-column menu button for an event ID. Clicks raise ButtonEvent with that ID, and
 * the image is lazy-loaded from the ID's path and resized to its texture once it arrives. An info
 * badge appears when EventHelper flags the event. setDungeonBadge separately toggles the caution
 * and safety icons from the user's dungeon status.
 */
using System;
using System.Collections;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace  Brirezo.Views.Menu
{
    public class LeftAreaButton : MonoBehaviour
    {
        public enum EventButtonBadge
        {
            NONE = 0,
            GIFT = 1,
            INFO = 2,
        }
	    
        public ImageLazyLoader LazyLoaderMenuButton;
        public GameObject presentIcon;
        public GameObject exclametionIcon;
        public Image menuButtonImage;
        public GameObject cautionIcon;
        public GameObject safetyIcon;
	    
        public event Action<int> ButtonEvent;

        public void setButton(int _id = 0)
        {
	        Button button = this.GetComponent<Button> ();
	        button.OnClickAsObservable().Subscribe(_ =>
	        {
                this.ButtonEvent(_id);
	        });
	        
	        string path = ImageHelper.GetMenuEventButtonPath(_id);
            LazyLoaderMenuButton.Load(path);
	        // The coroutine is started by name as a string, so renaming ImageLoad breaks this
	        // without a compile error.
	        base.StartCoroutine("ImageLoad");

	        EventButtonBadge badge = EventButtonBadge.NONE;
	        if (Brirezo.Helpers.EventHelper.isEventBadge(_id)) {
		        badge = EventButtonBadge.INFO;
	        }
            this.setBadge(badge);
        }


        /// <summary>
        /// Polls once per frame until the lazy loader has set a non-null sprite, then sets the
        /// image rect to the texture's pixel size. For example, a 256×64 texture gives a sizeDelta
        /// of (256, 64).
        /// </summary>
        private IEnumerator ImageLoad()
        {
	        bool isLoading = true;
	        while (isLoading) {
		        if (menuButtonImage.sprite != null) {
			        isLoading = false;
			        menuButtonImage.rectTransform.sizeDelta = new Vector2 (
				        menuButtonImage.sprite.texture.width,
				        menuButtonImage.sprite.texture.height
			        );
		        }
		        yield return null;
	        }
        }
        
        private void setBadge(EventButtonBadge badgeType = EventButtonBadge.NONE)
        {
            this.presentIcon.SetActive(false);
	        this.exclametionIcon.SetActive(false);
	        
	        // Both badges are cleared first, and only INFO turns one back on, so NONE and GIFT
	        // both leave every badge hidden.
	        switch (badgeType) {
		        case EventButtonBadge.NONE:
			        break;
		        case EventButtonBadge.INFO:
			        this.exclametionIcon.SetActive(true);
			        break;
		        default:
			        break;
	        }
        }
        
        public void setDungeonBadge(UserStatus _status)
        {
	        cautionIcon.SetActive(false);
	        safetyIcon.SetActive(false);
	        
	        // A positive defcon level takes precedence. Level 2 with a timeout shows only caution,
	        // level 0 with a timeout shows only safety, and level 0 without a timeout shows
	        // neither.
	        if (_status.dungeon_defcon_level > 0) {
		        cautionIcon.SetActive(true);
	        } else if (_status.is_dungeon_defcon_timeout) {
		        safetyIcon.SetActive(true);
	        }
        }
    }
}
