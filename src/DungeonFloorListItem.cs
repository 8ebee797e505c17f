/*
 * A selectable floor entry with mission stars and one-shot effects. Init labels the entry with its
 * floor number, lights one star per completed mission, shows the camp marker and wires the click
 * to ClickItemEvent with the floor index. The effect methods spawn LWFPX effects: a falling star
 * under lwfEfRoot, or a burst on each lit mission star. The first burst's finish both notifies the
 * caller and repaints the stars from the new mission flags.
 */
using System;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Or.DI;
using Or.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DungeonFloorListItem : MonoBehaviour
{
    [SerializeField]
    private Image mainImage;

    [SerializeField]
    private Sprite[] mainImageSprites;

    [SerializeField]
    private Text testText;

    [SerializeField]
    private Image campIcon;

    [SerializeField]
    private Image[] starIcons;

    [SerializeField]
    private Sprite[] starIconsSprites;

    [SerializeField]
    private Button btn;

    int m_floor_index;

    bool[] m_missions;
    bool m_isCampPoint;

    [SerializeField]
    private GameObject FallingStarLWF;

    enum starIconsSpriteParams
    {
        DARK = 0,
        LIGHT
    }

    public event Action<int> ClickItemEvent;

    [SerializeField]
    private GameObject EffectionEnableLWF;

    [SerializeField]
    private Transform lwfEfRoot;

    bool[] after_missions;

    public int getFloorIndex()
    {
        return m_floor_index;
    }

    public void Init(int _floor_index, bool[] _missions, bool _isCampPoint = false)
    {
        m_floor_index = _floor_index;
        string KaiString = string.Empty;
        KaiString = "第" + m_floor_index.ToString() + "層";
        testText.text = KaiString;
        m_missions = _missions;

        int CountMissions = 0;
        // Star i shows the mission at index i, so starIcons needs at least as many entries as
        // _missions; slot 1 of starIconsSprites is lit and slot 0 dark.
        foreach (bool mission in m_missions)
        {
            if (mission)
            {
                starIcons[CountMissions].sprite = starIconsSprites[(int)starIconsSpriteParams.LIGHT];
            }
            else
            {
                starIcons[CountMissions].sprite = starIconsSprites[(int)starIconsSpriteParams.DARK];
            }
            CountMissions++;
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
            btn.onClick.AddListener(OnClickItem);
        }
    }

    void OnClickItem()
    {
        if (ClickItemEvent != null)
        {
            ClickItemEvent(m_floor_index);
        }
    }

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

    public void FallingStarInit(Action<string> _event)
    {
        FallingStarEffectInit(_event);
    }

    public void FallingStarEffectInit(Action<string> _event)
    {
        GameObject effectObj = Instantiate(FallingStarLWF) as GameObject;
        effectObj.transform.SetParent(lwfEfRoot);
        // GetComponentInChildren also checks the root object, so this centres the first
        // RectTransform found on the effect within lwfEfRoot.
        RectTransform rectTransform = effectObj.GetComponentInChildren<RectTransform>();
        rectTransform.anchoredPosition3D = Vector3.zero;
        LWFPX lwfEffectController = effectObj.GetComponent<LWFPX>();
        lwfEffectController.Init();
        // The caller's callback runs when the effect reports that it has finished.
        lwfEffectController.FinalizeEvent += _event;
        lwfEffectController.PlayEndAction_Init(string.Empty);

    }

    public void MissionStarInit(Action<string> _event, bool[] _missions)
    {
        MissionStarEffectInit(_event, _missions);
    }

    public void MissionStarEffectInit(Action<string> _event, bool[] _missions)
    {
        int CountMissions = 0;
        bool firstInit = false;
        // Every true flag spawns a burst on its star and plays the sound effect again, whether or
        // not that star was already lit.
        foreach (bool mission in _missions)
        {
            if (mission)
            {
                GameObject effectObj = Instantiate(EffectionEnableLWF) as GameObject;
                effectObj.transform.SetParent(starIcons[CountMissions].transform);
				RectTransform rectTransform = effectObj.GetComponentInChildren<RectTransform>();
                rectTransform.anchoredPosition3D = Vector3.zero;
                LWFPX lwfEffectController = effectObj.GetComponent<LWFPX>();
                lwfEffectController.Init();
                Container.Get<SoundService>().Se.PlayDungeonSE(SystemSoundType.CodesDungeon.DUNGEON_20081802, true);
                // Only the first burst is subscribed, so the caller's callback and the star
                // repaint each run once however many stars burst; with no true flags nothing is
                // subscribed and the callback never runs.
                if (!firstInit)
                {
                    lwfEffectController.FinalizeEvent += _event;
                    lwfEffectController.FinalizeEvent += OnStarEffect;
                    // Kept until the burst ends, so the stars change only when the effect
                    // finishes.
                    after_missions = _missions;
                    firstInit = true;
                }
                lwfEffectController.PlayEndAction_Init(string.Empty);
            }
            CountMissions++;
        }
    }

    void OnStarEffect(string _name)
    {
        // After Init with [true, false, false], MissionStarInit with [true, true, false] bursts on
        // stars 0 and 1; when star 0's burst ends, this lights star 1 as well.
        m_missions = after_missions;
        int CountMissions = 0;
        foreach (bool mission in m_missions)
        {
            if (mission)
            {
                starIcons[CountMissions].sprite = starIconsSprites[(int)starIconsSpriteParams.LIGHT];
            }
            else
            {
                starIcons[CountMissions].sprite = starIconsSprites[(int)starIconsSpriteParams.DARK];
            }
            CountMissions++;
        }
    }
}
