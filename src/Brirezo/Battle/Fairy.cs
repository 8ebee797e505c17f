/*
 * A MovieClip whose alpha iTween fades from its current value to 1 or to 0 over a given time, and
 * which can be placed on a battle unit.
 */
using UnityEngine;


namespace Brirezo.Battle
{
    public class Fairy : Brirezo.AS.MovieClip
    {
        public Fairy() : base() { }

        public void FadeIn(float time = 0.3f)
        {
            // iTween finds UpdateHandler by its name for each step, so renaming that method stops
            // the fade.
            iTween.ValueTo(gameObject, iTween.Hash("from", alpha, "to", 1f, "time", time, "onupdate", "UpdateHandler"));
        }

        public void FadeOut(float time = 0.3f)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", alpha, "to", 0f, "time", time, "onupdate", "UpdateHandler"));
        }

        private void UpdateHandler(float value)
        {
            alpha = value;
        }

        public void SetFairy(BattleUnit unit)
        {
            Vector2 localPos;
            localPos.x = unit.model.center.x + unit.transform.position.x;
            // The y part subtracts the transform's y, so a center of (10, 20) and a position of
            // (100, 50) give (110, -30).
            localPos.y = unit.model.center.y - unit.transform.position.y;
            localPosition2 = localPos;
        }
    }
}
