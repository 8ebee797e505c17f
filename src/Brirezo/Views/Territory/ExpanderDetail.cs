/*
 * Fills an expander detail panel: a null equipItemInfo hides the layout and returns; otherwise the
 * layout is shown with an icon from a fixed item ID, a fixed name and a fixed cost text, so the
 * arguments' contents are not read.
 */
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Components;
using Brirezo.Helpers;
using Brirezo.Models;
using Or.Serialization;

namespace Brirezo.Views.Territory
{
  public class ExpanderDetail: MonoBehaviour
  {
    private JsonDictionary m_selectItemInfo = null;
    public GameObject layout = null;
    public ImageLazyLoader expanderIcon = null;
    public Text expanderName = null;
    public EquipStatus expanderStatus;
    public Text costText = null;
    public void SetItemDetail(JsonDictionary equipItemInfo, JsonCollection itemsInfo, UserResource userResource)
    {
      if (equipItemInfo == null)
      {
        layout.SetActive(false);
        return;
      }
      else
      {
        layout.SetActive(true);
      }

      //アイテムアイコン
      string iconName = ImageHelper.GetItemIconPath(70030104);
      expanderIcon.Load(iconName);

      //アイテム名
      expanderName.text = "輝章";

      costText.text = "10/15";
    }
  }
}
