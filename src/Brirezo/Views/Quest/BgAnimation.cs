/*
 * Fades its GameObject's alpha over half a second with iTween; a finished fade-out destroys the
 * object, while a finished fade-in does nothing further.
 */
using UnityEngine;

namespace Brirezo.Views.Quest
{  
    public class BgAnimation : MonoBehaviour
    {
        float time = 0.5f;
        
        
        public void FadeOut()
        {
            iTween.ColorTo(gameObject, iTween.Hash("alpha", 0, "time", time, "oncomplete", "FadeOutCompleteHandler"));
        }

        public void FadeIn()
        {
            iTween.ColorTo(gameObject, iTween.Hash("alpha", 1, "time", time, "oncomplete", "FadeInCompleteHandler"));
        }

        void FadeOutCompleteHandler()
        {
            Destroy(gameObject);
        }

        void FadeInCompleteHandler()
        {
        }
    }
}
