/*
 * Plays a coin pop-up: the object rises faster each frame while the coin and its text fade out and
 * the coin spins about its y axis.
 */
using UnityEngine;
using System.Collections;
using Brirezo.Components.UI;

public class MonsterEffect : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Image Coin;
    [SerializeField]
    private UnityEngine.UI.Image Cointext;
    public void Init()
    {
        StopCoroutine("Animation");
        StartCoroutine("Animation");
    }
    IEnumerator Animation()
    {
        bool isAnimation = true;

        RectTransform r = this.gameObject.GetComponentInChildren<RectTransform>();
        RectTransform coin_r = this.Coin.gameObject.GetComponentInChildren<RectTransform>();

        float addMove = 0.0f;
        float alpha = 1.0f;
        while (isAnimation)
        {
            // Steps are per frame, not per second. Alpha falls 0.03 each frame, so the loop ends
            // after about 34 frames, while the rise speed grows by 0.02 each frame.
            addMove += 0.02f;
            alpha -= 0.03f;
            //ずっと上にいく
            if(alpha <= 0.0f){
                alpha = 0.0f;
                isAnimation = false;
            }
            Coin.color = new Color(1.0f, 1.0f, 1.0f, alpha);
            Cointext.color = new Color(1.0f, 1.0f, 1.0f, alpha);

            r.anchoredPosition3D = new Vector3(r.anchoredPosition3D.x, r.anchoredPosition3D.y + addMove, r.anchoredPosition3D.z);
            // Turns the coin 15 degrees around y on every frame.
            coin_r.Rotate(0.0f, 15.0f, 0.0f);
            yield return null;
        }

    }

    private void AnimationFinalize()
    {
        Destroy(this.gameObject);
    }
}
