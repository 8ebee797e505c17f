/*
 * Holds the widgets for the single-card rest-skip popup: the card icon and status, the remaining
 * time, and two cost panels. The item panel covers skip items and ss covers stones with platform
 * icons; Event16102801WomenReturnAction shows one of them depending on the item count.
 */
using Brirezo.Components;
using Brirezo.Helpers;
using Brirezo.Views.Event16102801;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class Event16102801WomenReturnView : Brirezo.Core.View
  {
    public PopupHeader header;
    public Event16102801CardBoxIcon icon;
    public Event16102801UnitBasicStatus status;
    public Text time;

    public GameObject item;
    public Text itemName;
    public ImageLazyLoader itemIcon;
    public Text itemNeedCount;
    public Text itemCarryCount;
    public Button button;

    public GameObject ss;
    public GameObject androidIcon;
    public GameObject iosIcon;
    public Text stoneName;
    public Text stoneNeedCount;
    public Text stoneCarryCount;

    public Text caution;
  }
}
