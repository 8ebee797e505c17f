/*
 * Shows the item just bought in a result popup. OnViewLoad takes the item dictionary from the Args
 * passed by the confirm popup and loads its icon from image_id, along with its name and type. The
 * confirm button and both header buttons only remove the popup. The confirm popup that opened it
 * registered a callback that removes itself too.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Services;
using Or.Serialization;
using Brirezo.Helpers;

namespace Brirezo.Views
{
  public class FirstAnniversaryOrderResultAction : Brirezo.Core.Action<FirstAnniversaryOrderResultView>
  {
    FirstAnniversaryOrderResultAction.Args m_args;
    public class Args : ActionArgs
    {
      public JsonDictionary item;
      public Args(JsonDictionary item)
      {
        this.item = item;
      }
    }

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      m_args = eventData.args as FirstAnniversaryOrderResultAction.Args;

      view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)m_args.item["image_id"]));
      view.itemName.text = (string)m_args.item["name"];
      view.typeIcon.selectedKey = m_args.item["type"].ToString();
      yield break;
    }

    void OnViewAdd()
    {
      view.header.backButton.onClick.AddListener(RemoveSelf);
      view.header.closeButton.onClick.AddListener(RemoveSelf);
      view.confirmButton.onClick.AddListener(RemoveSelf);
    }
  }
}
