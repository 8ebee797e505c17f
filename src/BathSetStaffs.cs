/*
 * Holds a staff icon: setIcon lazily loads the character icon path for a card id, and setSprite
 * assigns a ready sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using Brirezo.Views;
using Brirezo.Services;
using Brirezo.Helpers;

public class BathSetStaffs : MonoBehaviour
{
    public ImageLazyLoader icon;
	public Image iconImage;

    public void setIcon(int _cardId)
    {
        icon.Load(ImageHelper.GetCharaIconPath(_cardId));
    }
	public void setSprite(Sprite _cardSprite)
	{
		iconImage.sprite = _cardSprite;
	}
}
