/*
 * Drives the look of one sort button in the item list: its enabled state, its sort caption, and
 * either a job icon or a supply sort icon with caption. Callers set write-only properties. jobId
 * and a non-empty supllySortType each hide the other's icon, so the later of the two calls decides
 * which icon shows.
 */
namespace Brirezo.Views.Item
{
  using UnityEngine;
  using UnityEngine.UI;
  using Brirezo.Components;
  using Brirezo.Components.UI;

  public class ItemSortButton : MonoBehaviour
  {
    [SerializeField] private Button _button = null;
    [SerializeField] private ImageSelector _imageSelector = null;
    [SerializeField] private ImageSelector _caption = null;
    [SerializeField] private JobIcon _jobIcon = null;
    [SerializeField] private GameObject _supllysortCaption = null;
    [SerializeField] private ImageSelector _supllysortIcon = null;
    [SerializeField] private GameObject _arrow = null;

    private void Awake()
    {
      // Runs the interactable setter with the button's own state, so the image key and the arrow
      // match it from the start.
      interactable = _button.interactable;
    }

    public Button.ButtonClickedEvent onClick
    {
      get { return _button.onClick; }
      set { _button.onClick = value; }
    }

    public bool interactable
    {
      set
      {
        _button.interactable = value;
        // Switches the selector between its "on" and "off" images.
        _imageSelector.selectedKey = value ? "on" : "off";
        _arrow.SetActive(value);
      }
    }

    public string sortType
    {
      set
      {
        _caption.gameObject.SetActive(true);
        _caption.selectedKey = value;
      }
    }

    public int jobId
    {
      set
      {
        // A job id of zero or more shows the job icon. A negative id, such as -1, hides the job
        // icon and shows the supply sort icon and caption instead, when both are assigned.
        bool symbol = value >= 0;
        // The supply sort icon and caption are optional fields, so each use checks both for null.
        if (_supllysortIcon != null && _supllysortCaption != null)
        {
            _supllysortIcon.gameObject.SetActive(!symbol);
            _supllysortCaption.gameObject.SetActive(!symbol);
        }
        _jobIcon.gameObject.SetActive(symbol);
        if (symbol)
        {
          _jobIcon.Initialize(value);
        }
      }
    }

    public string supllySortType
    {
      set
      {
        // An empty value only hides the supply sort pair and leaves the job icon and sort caption
        // as they were.
        if (string.IsNullOrEmpty(value))
        {
            if (_supllysortIcon != null && _supllysortCaption != null)
            {
                _supllysortIcon.gameObject.SetActive(false);
                _supllysortCaption.gameObject.SetActive(false);
            }
            return;
        }
        _jobIcon.gameObject.SetActive(false);
        _caption.gameObject.SetActive(false);
        if (_supllysortIcon != null && _supllysortCaption != null)
        {
            _supllysortIcon.selectedKey = value;
            _supllysortCaption.gameObject.SetActive(true);
            _supllysortIcon.gameObject.SetActive(true);
        }   
      }
    }
  }
}
