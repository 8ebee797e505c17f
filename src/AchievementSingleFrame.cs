/*
 * Shows one achievement figure box with arrow buttons and turns clicks into events that carry the
 * box id. Init can be called again and again: it destroys any earlier box, builds a new one from
 * FigureBoxObj, loads medium-size figure images for the given ids, and shows only the arrows the
 * caller allows. SetListener wires the buttons separately from Init and adds listeners on every
 * call. Clicks on a figure inside the box are passed outward through FigureClickEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using System.Collections.Generic;
using Brirezo.Models;
using Brirezo.Helpers;
using UniLinq;

public class AchievementSingleFrame : AchievementUIbase
{

    [SerializeField] private GameObject FigureBoxObj;
    [SerializeField] private Transform BoxRoot;
    /// <summary>
    /// The id passed to Init. Every button event reports this id.
    /// </summary>
    private int SelectedBoxId;

    private GameObject figure_box;
    [SerializeField]
    private Button backButton;

    [SerializeField]
    private Button ButtonArrowL, ButtonArrowR;
    [SerializeField]
    private Transform ButtonArrowL_Root, ButtonArrowR_Root;

    [SerializeField]
    private Button ButtonArrowUp, ButtonArrowDown;
    [SerializeField]
    private Transform ButtonArrowUp_Root, ButtonArrowDown_Root;


    [SerializeField]
    private GameObject[] FrameStyleTitles;

    private AchievementUIbase.AchievementCategory frame_style = AchievementUIbase.AchievementCategory.MEMORIAL;


    public event System.Action<int> CloseButtonEvent;
    public event System.Action<int> NextButtonEvent;
    public event System.Action<int> BackButtonEvent;
    public event System.Action<int> UpButtonEvent;
    public event System.Action<int> DownButtonEvent;
    public event System.Action<string> SelectEvent;
    public event System.Action<string> FigureClickEvent;

    /// <summary>
    /// Hides every title object, then shows the one whose index equals the enum value (COLLECTION
    /// 0, MEMORIAL 1, ALL 2). FrameStyleTitles therefore needs an entry at that index.
    /// </summary>
    public void setFrameStyle(AchievementUIbase.AchievementCategory _style)
    {
        frame_style = _style;
        foreach (GameObject go  in FrameStyleTitles)
        {
            go.SetActive(false);
        }
        FrameStyleTitles[(int)frame_style].SetActive(true);
    }

    public void Init(int _SelectedBoxId, List<string> _ids, bool _isBack = false, bool _isNext = false, bool _isUp = false, bool _isDown = false)
    {
        SelectedBoxId = _SelectedBoxId;
        // Removes the earlier box so only one is shown at a time.
        if (figure_box != null)
        {
            Destroy(figure_box);
            figure_box = null;
        }
        figure_box = Instantiate(FigureBoxObj);
        figure_box.transform.SetParent(BoxRoot);

        var rect = figure_box.GetComponentInChildren<RectTransform>();
        // GetComponentInChildren also checks the root object, so this offsets the first
        // RectTransform it finds in the new box.
        rect.anchoredPosition3D = new Vector3(90, 260, 0);
        FigureBox _FigureBox = figure_box.GetComponent<FigureBox>();
        // After this call the box is parented to this frame, not to BoxRoot.
        _FigureBox.transform.SetParent(this.transform);
        _FigureBox.Init(SelectedBoxId);
        // Passing false turns off the box's own select button, so only figure clicks are available
        // here.
        _FigureBox.ButtonInit(false);
        _FigureBox.Imageloads(_ids, "Medium");

        _FigureBox.FigureClickEvent += OnFigureClick;

        // Each arrow's root is shown only when its flag is true, and all flags default to false.
        ButtonArrowL_Root.gameObject.SetActive(_isBack);
        ButtonArrowR_Root.gameObject.SetActive(_isNext);
        ButtonArrowUp_Root.gameObject.SetActive(_isUp);
        ButtonArrowDown_Root.gameObject.SetActive(_isDown);
    }

    public void SetListener()
    {
        backButton.onClick.AddListener(OnClickBackButton);
        ButtonArrowL.onClick.AddListener(OnClickBackArrow);
        ButtonArrowR.onClick.AddListener(OnClickNextArrow);
        ButtonArrowUp.onClick.AddListener(OnClickUpArrow);
        ButtonArrowDown.onClick.AddListener(OnClickDownArrow);
    }

    public void OnClickBackButton()
    {
        OnClose(SelectedBoxId);
    }
    public void OnClickNextArrow()
    {
        OnNextClick(SelectedBoxId);
    }
    public void OnClickBackArrow()
    {
        OnBackClick(SelectedBoxId);
    }
    public void OnClickUpArrow()
    {
        OnUpClick(SelectedBoxId);
    }
    public void OnClickDownArrow()
    {
        OnDownClick(SelectedBoxId);
    }

    private void OnClose(int _boxID)
    {
        if (CloseButtonEvent != null)
        {
            CloseButtonEvent(_boxID);
        }
    }
    //figure
    public void OnFigureClick(string _achievementID)
    {
        if (FigureClickEvent != null)
        {
            FigureClickEvent(_achievementID);
        }
    }

    public void OnNextClick(int _boxID)
    {
        if (NextButtonEvent != null)
        {
            NextButtonEvent(_boxID);
        }
    }
    public void OnBackClick(int _boxID)
    {
        if (BackButtonEvent != null)
        {
            BackButtonEvent(_boxID);
        }
    }
    public void OnUpClick(int _boxID)
    {
        if (UpButtonEvent != null)
        {
            UpButtonEvent(_boxID);
        }
    }
    public void OnDownClick(int _boxID)
    {
        if (DownButtonEvent != null)
        {
            DownButtonEvent(_boxID);
        }
    }
}
