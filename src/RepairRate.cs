/*
 * Shows an integer as up to three digit images, image 0 being the ones digit. Values below 1 show
 * a single 0, 1 to 9 a single digit, and 10 to 99 two digits: 47 puts 7 in image 0 and 4 in image
 * 1. Any value of 100 or more is shown as 100. numberSprite must hold the digits 0 to 9 in order,
 * and numberImages at least three images.
 */
using UnityEngine;
using UnityEngine.UI;

public class RepairRate : MonoBehaviour
{
    public Sprite[] numberSprite;
    public Image[] numberImages;

    public void setVal(int _val)
    {
        Debug.Log("RepairRate setVal : " + _val);

        if (_val < 1) {
            numberImages[0].gameObject.SetActive(true);
            numberImages[1].gameObject.SetActive(false);
            numberImages[2].gameObject.SetActive(false);

            numberImages[0].sprite = numberSprite[0];

        } else if (_val >= 1 && _val < 10) {
            numberImages[0].gameObject.SetActive(true);
            numberImages[1].gameObject.SetActive(false);
            numberImages[2].gameObject.SetActive(false);

            numberImages[0].sprite = numberSprite[_val];
        } else if (_val >= 10 && _val < 100) {
            numberImages[0].gameObject.SetActive(true);
            numberImages[1].gameObject.SetActive(true);
            numberImages[2].gameObject.SetActive(false);

            numberImages[0].sprite = numberSprite[Mathf.FloorToInt((_val / 1) % 10)];
            numberImages[1].sprite = numberSprite[Mathf.FloorToInt((_val / 10) % 10)];
        } else {

            numberImages[0].gameObject.SetActive(true);
            numberImages[1].gameObject.SetActive(true);
            numberImages[2].gameObject.SetActive(true);

            numberImages[0].sprite = numberSprite[0];
            numberImages[1].sprite = numberSprite[0];
            numberImages[2].sprite = numberSprite[1];
        }
    }

}
