/*
 * Slides the tab left by a third of its width and back again with iTween, with its button disabled
 * for the round trip, then raises FadeOutCompleteEvent. iTween calls the handlers by name through
 * "oncomplete", so those strings must match the method names.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Quest
{
    public class TabLeftAnimation : MonoBehaviour
    {
        public event Action FadeOutCompleteEvent = delegate {};
        private float edge;
        private bool isMove = false;
        public Button button;
        private float time = 0.25f;
        private string mode = "main";
        public bool getIsMove(){
            return isMove;
        }
        public void MoveStart(string isMode)
        {
            button.interactable = false;
            RectTransform r = (RectTransform)this.transform;
            // Recomputed on each start, for example width 300 gives edge 100: the tab moves 100
            // left, then 100 right, ending where it began.
            this.edge = r.sizeDelta.x/3;
            this.mode = isMode;
            FadeIn();
        }
        private void FadeIn()
        {
            // Ignores calls made mid-move so tweens never stack; isMove is cleared only once the
            // return trip finishes.
            if (isMove) return;
            isMove = true;
            iTween.MoveBy(gameObject, iTween.Hash("x", -this.edge, "time", time, "oncomplete", "FadeInCompleteHandler"));
        }
        private void FadeOut()
        {
            iTween.MoveBy(gameObject, iTween.Hash("x", edge, "time", time, "oncomplete", "FadeOutCompleteHandler"));
        }
        private void FadeInCompleteHandler()
        {
            // Brings this tab above its siblings at the turning point, before it slides back.
            if(this.mode == "main")this.transform.SetAsLastSibling();
            FadeOut();
        }
        private void FadeOutCompleteHandler()
        {
            this.button.interactable = true;
            isMove = false;
            // The empty default delegate means this call works with no subscribers.
            FadeOutCompleteEvent();
        }
    }
}
