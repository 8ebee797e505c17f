/*
 * Drives the storybook panel of the character story screen, where a closed book opens to show a
 * character's portrait, signature image, honor and full name, and later calls swap the shown
 * character with a fade. SetOpenBook picks the path from whether the closed book is active. The
 * first opening runs FadeOutBookCloseAnimation, FadeInBookOpenAnimation, FadeInCompleteHandler and
 * AnimationComplete in turn, each step started by an iTween oncomplete callback named as a string,
 * so renaming those private methods breaks the chain. A swap runs FadeOutCharacterAnimation, then
 * FadeInCharacterAnimation and CharaStoryImgLoad, passing the data dictionary along through
 * oncompleteparams. Only the first-open path raises CompleteAnimationEvent.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using Or.Serialization;

using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Types;

namespace Brirezo.Views.CharaStory
{
    public class Books : MonoBehaviour
    {
        public GameObject bookClose;
        public GameObject bookCloseImg;
        public GameObject bookOpen;
        public GameObject bookOpenImg;
        public ImageLazyLoader charaImg;
        public ImageLazyLoader charaNameImg;
        public Text charaText;
        public Text honorText;

        /// <summary>
        /// Backing delegate for CompleteAnimationEvent. AnimationComplete calls Invoke on it
        /// directly, so a handler must be attached before the first opening animation finishes.
        /// </summary>
        private Action m_showDialogAfterAnimation;
        public event Action CompleteAnimationEvent
        {
            add
            {
                m_showDialogAfterAnimation += value;
            }
            remove
            {
                m_showDialogAfterAnimation -= value;
            }
        }

        /// <summary>
        /// Works at once with no animation; the Coroutine return value is always null.
        /// </summary>
        public Coroutine SetCloseBook()
        {
            bookClose.SetActive(true);
            bookOpen.SetActive(false);
            return null;
        }

        /// <summary>
        /// Expects data to hold card_id as an int and honor_name and fullname as strings. From the
        /// closed state the images and text are filled at once, before the book opens. Otherwise
        /// the current contents fade out first, and the new data is applied only after that fade.
        /// </summary>
        public Coroutine SetOpenBook(JsonDictionary data)
        {
            if (bookClose.activeInHierarchy)
            {
                charaImg.Load(ImageHelper.GetCharaStoryPath((int)data["card_id"]));
                charaNameImg.Load(ImageHelper.GetCharaSignPath((int)data["card_id"]));

                // A null or empty honor hides the honor text, so no honor from an earlier
                // character stays visible.
                if (!String.IsNullOrEmpty((string)data["honor_name"]))
                {
                    honorText.text = (string)data["honor_name"];
                    honorText.gameObject.SetActive(true);
                }
                else
                {
                    honorText.gameObject.SetActive(false);
                }

                charaText.text = (string)data["fullname"];

                FadeOutBookCloseAnimation();
            }
            else
            {
                FadeOutCharacterAnimation(data);
            }
            return null;
        }

        private void FadeOutBookCloseAnimation()
        {
            iTween.ColorTo(bookCloseImg, iTween.Hash(
                "a", 0,
                "time", 0.25f));

            // A tween on this object with no colour target acts as a 0.25 s timer that matches the
            // fade above, and its oncomplete then calls FadeInBookOpenAnimation by name.
            iTween.ColorTo(this.gameObject, iTween.Hash(
                "time", 0.25f,
                "oncomplete", "FadeInBookOpenAnimation"));
        }

        /// <summary>
        /// Fades every visible field to alpha 0 over 0.25 s, then a timer tween on this object
        /// hands data to FadeInCharacterAnimation through oncompleteparams.
        /// </summary>
        private void FadeOutCharacterAnimation(JsonDictionary data)
        {
            iTween.ColorTo(charaImg.gameObject, iTween.Hash(
                "a", 0,
                "time", 0.25f));

            iTween.ColorTo(charaNameImg.gameObject, iTween.Hash(
                "a", 0,
                "time", 0.25f));

            // Only fades honorText when the shown member has an honor, since it is otherwise hidden;
            // this check does not read the new data at all.
            if (honorText.gameObject.activeInHierarchy)
            {
                iTween.ColorTo(honorText.gameObject, iTween.Hash(
                    "a", 0,
                    "time", 0.25f));
            }

            iTween.ColorTo(charaText.gameObject, iTween.Hash(
                "a", 0,
                "time", 0.25f));

            // The delay equals the fade time, so the new character is loaded only after the old
            // one has become invisible.
            iTween.ColorTo(this.gameObject, iTween.Hash(
                "time", 0.25f,
                "oncomplete", "FadeInCharacterAnimation",
                "oncompleteparams", data));
        }

        private void FadeInCharacterAnimation(JsonDictionary data)
        {
            StartCoroutine(CharaStoryImgLoad(data));
        }

        private IEnumerator CharaStoryImgLoad(JsonDictionary data)
        {
            // Alphas are zeroed directly so the new images start invisible and the tweens below
            // fade them in instead of popping up.
            charaImg.gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            charaNameImg.gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);

            if (!String.IsNullOrEmpty((string)data["honor_name"]))
            {
                honorText.text = (string)data["honor_name"];
            }

            charaText.text = (string)data["fullname"];
            // The name text restarts as black at alpha 0, and the fade-in below then raises its
            // alpha.
            charaText.color = new Color(0f, 0f, 0f, 0f);

            if (!String.IsNullOrEmpty((string)data["honor_name"]))
            {
                honorText.text = (string)data["honor_name"];
                honorText.color = new Color(0f, 0f, 0f, 0f);
                honorText.gameObject.SetActive(true);
            }

            charaImg.Load(ImageHelper.GetCharaStoryPath((int)data["card_id"]));
            charaNameImg.Load(ImageHelper.GetCharaSignPath((int)data["card_id"]));

            var soundService = Or.DI.Container.Get<SoundService>();
            soundService.Se.Play(SystemSoundType.Codes.PAPER_SLIDE, true);

            iTween.ColorTo(charaImg.gameObject, iTween.Hash(
                "a", 1,
                "time", 0.25f));

            iTween.ColorTo(charaNameImg.gameObject, iTween.Hash(
                "a", 1,
                "time", 0.25f));

            if (!String.IsNullOrEmpty((string)data["honor_name"]))
            {
                iTween.ColorTo(honorText.gameObject, iTween.Hash(
                    "a", 1,
                    "time", 0.25f));
            }

            iTween.ColorTo(charaText.gameObject, iTween.Hash(
                "a", 1,
                "time", 0.25f));

            // The coroutine ends after the fade time, and FadeInCharacterAnimation does not keep
            // or wait on it.
            yield return new WaitForSeconds(0.25f);
            yield break;
        }

        private void FadeInBookOpenAnimation()
        {
            var soundService = Or.DI.Container.Get<SoundService>();
            soundService.Se.Play(SystemSoundType.Codes.PAPER_SLIDE, true);

            // The open book is switched on and the closed one off in the same call, and the open
            // image then fades to full alpha over 0.25 s.
            bookOpen.SetActive(true);
            bookClose.SetActive(false);
            

            iTween.ColorTo(bookOpenImg, iTween.Hash(
                "a", 1,
                "time", 0.25f));

            // This is the same 0.25 s timer pattern, and it leads on to FadeInCompleteHandler.
            iTween.ColorTo(this.gameObject, iTween.Hash(
                "time", 0.25f,
                "oncomplete", "FadeInCompleteHandler"));
        }

        private void FadeInCompleteHandler()
        {
            StartCoroutine(AnimationComplete());
        }

        private IEnumerator AnimationComplete()
        {
            iTween.ColorTo(charaImg.gameObject, iTween.Hash(
                "a", 1,
                "time", 0.25f));

            iTween.ColorTo(charaNameImg.gameObject, iTween.Hash(
                "a", 1,
                "time", 0.25f));

            // Whether honorText is active was settled in SetOpenBook, so only a character with an
            // honor gets that fade.
            if (honorText.gameObject.activeInHierarchy)
            {
                iTween.ColorTo(honorText.gameObject, iTween.Hash(
                    "a", 1,
                    "time", 0.25f));
            }

            iTween.ColorTo(charaText.gameObject, iTween.Hash(
                "a", 1,
                "time", 0.25f));

            // The event fires as soon as the fades start, not after the 0.25 s wait below.
            m_showDialogAfterAnimation.Invoke();

            yield return new WaitForSeconds(0.25f);
            yield break;
        }
    }
}
