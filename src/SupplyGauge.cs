/*
 * Draws a supply gauge whose bar width follows a percentage and whose sprite follows a level.
 * setDefault must run first to record the full bar width; until then maxSizeX is 0, and every
 * percentage draws an empty bar.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;

using Or.DI;
using Or.Serialization;

using Brirezo.Helpers;
using Brirezo.Types;
using Brirezo.Services;

public class SupplyGauge : MonoBehaviour
{
    [SerializeField] private Sprite[] SupllyGaugeImages;    //ゲージ画像配列
    [SerializeField] private Brirezo.Components.UI.Image GaugeImage;              //ゲージ表示オブジェクト

    private float maxSizeX;
    private int MaxColorLv = 5;

    public void setDefault()
    {
        maxSizeX = GaugeImage.gameObject.GetComponentInChildren<RectTransform>().sizeDelta.x;
    }

    public void setGaugeImageColor(int _lv)
    {
        int id = _lv;
        // Levels above 5 use the sprite at index 5, so the array needs at least six sprites;
        // negative levels are not clamped.
        if (id >= MaxColorLv) id = MaxColorLv;

        GaugeImage.sprite = SupllyGaugeImages[id];
    }

    /// <summary>
    /// _per = 0 ~ 100
    /// </summary>
    /// <param name="_per"></param>
    public void setGaugePer(float _per = 100f)
    {
        RectTransform r = GaugeImage.gameObject.GetComponentInChildren<RectTransform>();
        // The ends snap: at or below 1 the bar is empty, and at or above 99 it is full. In
        // between, the width is proportional, so 50 on a 200-wide bar gives 100.
        if (_per <= 1f)
        {
            r.sizeDelta = new Vector2(0f,r.sizeDelta.y);
        }
        else if (_per >= 99f)
        {
            r.sizeDelta = new Vector2(maxSizeX,r.sizeDelta.y);
        }
        else
        {
            r.sizeDelta = new Vector2(maxSizeX * (_per/100f),r.sizeDelta.y);
        }
    }
}
