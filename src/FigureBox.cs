/*
 * A figure box that places one Figure per achievement id into fixed slot transforms, loads each
 * figure's image, and passes figure clicks upward through FigureClickEvent. Selecting the whole
 * box raises SelectEvent with the id set by Init.
 */
using System.Collections.Generic;
using Brirezo.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class FigureBox : AchievementUIbase
{
    [SerializeField] private Transform[] figurePositions;
    [SerializeField] private GameObject FigureObj;
    [SerializeField] private Button SelectButton;

    private int BoxID;
    public event System.Action<int> SelectEvent;
    public event System.Action<string> FigureClickEvent;

    public void setBoxID(int _boxID)
    {
        BoxID = _boxID;
    }

    public void Init(int _boxID)
    {
        setBoxID(_boxID);
    }

    /// <summary>
    /// True subscribes the box's own select button. False disables that button when one is
    /// assigned.
    /// </summary>
    public void ButtonInit(bool _isBoxClick)
    {
        if (_isBoxClick)
        {
            SelectButton.onClick.AddListener(OnClick);
        }
        else if (SelectButton != null)
        {
            SelectButton.enabled = false;
        }
    }

    /// <summary>
    /// Ids fill the slots in order, so three ids go to figurePositions 0, 1 and 2. The slot index
    /// moves forward only after an object is created, and more ids than slots index past the array
    /// and throw. Nothing is created when FigureObj is not assigned.
    /// </summary>
    public void Imageloads(List<string> _ids, string _size)
    {
        if (FigureObj != null)
        {
            int _count = 0;

            foreach (string _id in _ids)
            {
                GameObject _CardRoot = Instantiate(FigureObj) as GameObject;
                if (_CardRoot != null)
                {
                    _CardRoot.transform.SetParent(figurePositions[_count]);

                    RectTransform _CardRootRect = _CardRoot.GetComponentInChildren<RectTransform>();
                    // Puts the figure at its slot's anchor.
                    _CardRootRect.anchoredPosition3D = Vector3.zero;


                    Figure _card = _CardRoot.GetComponent<Figure>();
                    if (_card != null)
                    {
                        _card.setID(_id);
                        _card.loader.gameObject.SetActive(true);

                        // The image path is built from the id and the size string, for example
                        // "Medium" when called from AchievementSingleFrame.
                        string achievementFigurePath = ImageHelper.GetAchievementFigurePath(_id, _size);
                        _card.loader.Load(achievementFigurePath, -1f, false);

                        // Figures without a button get no click wiring and cannot be clicked.
                        if (_card.SelectButton != null)
                        {
                            _card.FigureClickEvent += OnFigureClick;
                            _card.ButtonInit(true);
                        }
                    }

                    _count += 1;
                }
            }
        }
    }
    public void OnFigureClick(string _achievementID)
    {
        if (FigureClickEvent != null)
        {
            FigureClickEvent(_achievementID);
        };
    }

    /// <summary>
    /// Button handler that raises SelectEvent with this box's id.
    /// </summary>
    public void OnClick()
    {
        OnSelect();
    }

    private void OnSelect()
    {
        if (SelectEvent != null)
        {
            SelectEvent(BoxID);
        }
    }

}
