/*
 * Shows the growth sprite on a planter's first image for the current level.
 */
using UnityEngine;
using Brirezo.Components.UI;

public class HerbPlanter : MonoBehaviour
{
    public Brirezo.Components.UI.Image[] harbImages;
    public Sprite[] growthSprites;
    public Sprite[] rareSprites;

    public void setImage(int _level , int _max_level ,bool _isRare)
    {
        // Only levels from 2 to max−1 show a sprite, indexed by level. With max 3 that is level 2
        // using growthSprites[2]; every other level hides the image.
        if(_level > 1)
        {
            if(_level >= _max_level)
            {
                harbImages[0].gameObject.SetActive(false);
            }else{
                harbImages[0].sprite = growthSprites[_level];
                harbImages[0].gameObject.SetActive(true);
            }
        }else{
            harbImages[0].gameObject.SetActive(false);
        }
    }
}
