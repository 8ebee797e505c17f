/*
 * One clickable entry in the dungeon area list. Init records a dungeon id, picks the matching icon
 * and name artwork, shows or hides a camp marker and wires the button so a click raises
 * ClickItemEvent with that id. The owning list calls selected to swap the background between its
 * normal and highlighted sprite, and ImageClear hides the artwork again by making it transparent.
 */
using System;
using Or.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DungeonAreaListItem : MonoBehaviour
{
    [SerializeField]
    private Image mainImage;

    [SerializeField]
    private Sprite[] mainImageSprites;

    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Image namefontImage;

    [SerializeField]
    private Sprite[] icons;

    [SerializeField]
    private Sprite[] namefonts;

    [SerializeField]
    private Image campIcon;

    [SerializeField]
    private Button btn;

    bool m_isCampPoint = false;

    int m_dungeon_id;

    public event Action<int> ClickItemEvent;

    enum starIconsSpriteParams
    {
        DARK = 0,
        LIGHT
    }

    public int getDungeonID()
    {
        return m_dungeon_id;
    }

    public void ImageClear()
    {
        Color ColorChanger = new Color(1f, 1f, 1f, 0f);
        iconImage.color = ColorChanger;
        namefontImage.color = ColorChanger;

        iconImage.sprite = null;
        namefontImage.sprite = null;

        if (campIcon != null)
        {
            campIcon.gameObject.SetActive(false);
        }
    }

    public void Init(int _dungeon_id, bool _isCampPoint = false)
    {
        m_dungeon_id = _dungeon_id;

        // Only ids 1101, 1201 and 1301 map to artwork slots 0, 1 and 2; any other id keeps slot 0,
        // so icons and namefonts need at least three entries.
        int setImageId = 0;
        if (_dungeon_id == 1101)
        {
            setImageId = 0;
        }
        if (_dungeon_id == 1201)
        {
            setImageId = 1;
        }
        if (_dungeon_id == 1301)
        {
            setImageId = 2;
        }


        // Full opacity undoes the zero alpha that ImageClear sets.
        Color ColorChanger = new Color(1f, 1f, 1f, 1f);

        if (icons != null && iconImage != null)
        {
            iconImage.sprite = icons[setImageId];
            iconImage.color = ColorChanger;
        }

        if (namefonts != null && namefontImage != null)
        {
            namefontImage.sprite = namefonts[setImageId];
            namefontImage.color = ColorChanger;
        }

        if (campIcon != null)
        {
            m_isCampPoint = _isCampPoint;
            if (m_isCampPoint == true)
            {
                campIcon.gameObject.SetActive(true);
            }
            else
            {
                campIcon.gameObject.SetActive(false);
            }
        }


        if (btn != null)
        {
            // The click is only wired here, so an item raises ClickItemEvent only after Init has
            // run.
            btn.onClick.AddListener(OnClickItem);
        }

    }

    void OnClickItem()
    {
        if (ClickItemEvent != null)
        {
            ClickItemEvent(m_dungeon_id);
        }
    }

    /// <summary>
    /// Slot 1 of mainImageSprites is the highlighted background and slot 0 the normal one, so the
    /// array needs two entries.
    /// </summary>
    public void selected(bool _isSelected)
    {
        if (_isSelected)
        {
            mainImage.sprite = mainImageSprites[1];
        }
        else
        {
            mainImage.sprite = mainImageSprites[0];
        }
    }
}
