/*
 * Slides the tab right by a third of its width and back again with iTween, with its button
 * disabled until the return trip ends. iTween invokes the handlers by the names given in
 * "oncomplete".
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Quest
{
    public class TabRightAnimation : MonoBehaviour
    {
        private float edge;
        public Button button;
        private bool isMove = false;
        private float time = 0.25f;
        private string mode = "special";
        public bool getIsMove(){
            return isMove;
        }
        public void MoveStart(string isMode)
        {
            RectTransform r = (RectTransform)this.transform;
            // For example, width 240 gives edge 80: the tab goes 80 right, then 80 left, back to
            // its start.
            this.edge = r.sizeDelta.x/3;
            this.mode = isMode;
            button.interactable = false;
            FadeIn();
        }
        private void FadeIn()
        {
            // Ignores a start while a move is running; isMove resets only when the return tween
            // completes.
            if (isMove) return;
            isMove = true;
            iTween.MoveBy(gameObject, iTween.Hash("x", this.edge, "time", time, "oncomplete", "FadeInCompleteHandler"));
        }
        private void FadeOut()
        {
            iTween.MoveBy(gameObject, iTween.Hash("x", -this.edge, "time", time, "oncomplete", "FadeOutCompleteHandler"));
        }
        private void FadeInCompleteHandler()
        {
            // In "special" mode this tab is drawn above its siblings at the turn.
            if(this.mode == "special")this.transform.SetAsLastSibling();
            FadeOut();
        }
        private void FadeOutCompleteHandler()
        {
            isMove = false;
            button.interactable = true;
        }
    }
}
