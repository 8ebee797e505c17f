/*
 * A single achievement figure that keeps its id and, when its button is enabled for clicks, raises
 * FigureClickEvent with that id.
 */
using UnityEngine;
using UnityEngine.UI;

public class Figure : AchievementUIbase
{
    public Button SelectButton;
    public Brirezo.Helpers.ImageLazyLoader loader;
    /// <summary>
    /// Holds the id set by setID, which is reported on click.
    /// </summary>
    private string achievement_id = string.Empty;
    public event System.Action<string> FigureClickEvent;

    public void setID(string _achievement_id)
    {
        achievement_id = _achievement_id;
    }
    private void OnFigureClick()
    {
        if (FigureClickEvent != null)
        {
            FigureClickEvent(achievement_id);
        };
    }

    /// <summary>
    /// True subscribes OnFigureClick to the button. False disables the Button component instead.
    /// Returns early when no button is assigned.
    /// </summary>
    public void ButtonInit(bool _isBoxClick)
    {
        if (SelectButton == null)
        {
            return;
        }
        if (_isBoxClick)
        {
            SelectButton.onClick.AddListener(OnFigureClick);
        }
        else if (SelectButton != null)
        {
            SelectButton.enabled = false;
        }
    }
}
