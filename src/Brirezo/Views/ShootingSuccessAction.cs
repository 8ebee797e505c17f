/*
 * Shows the ShootingSuccess popup for an item and a quantity taken from Args. The item name
 * appears in both caption and body, along with the count, type key and icon. Both buttons call
 * OnClose, which runs the ConfirmedEvent handlers before removing the popup. A sound effect plays
 * when the view is added.
 */
using System.Collections;
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class ShootingSuccessAction : Action<ShootingSuccessView>
  {
    private Args _args;

    public class Args : ActionArgs
    {
      public Or.Serialization.JsonDictionary item;
      public int quantity;

      public Args(Or.Serialization.JsonDictionary item, int quantity)
      {
        this.item = item;
        this.quantity = quantity;
      }
    }

    /// <summary>
    /// Delegate that ConfirmedEvent's accessors combine handlers into; OnClose invokes it.
    /// </summary>
    private System.Action cht;

    public event System.Action ConfirmedEvent
    {
      add { cht += value; }
      remove { cht -= value; }
    }

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      // The args are kept only in this local, since nothing after load needs them.
      Args args = eventData.args as Args;
      view.captionItemName.text = (string)args.item["item_name"];
      view.itemName.text = (string)args.item["item_name"];

      view.quantity.number = args.quantity;

      view.category.selectedKey = (string)args.item["type"];

      view.itemIcon.Load(Helpers.ImageHelper.GetItemIconPath((int)args.item["image_id"]));

      view.cancelButton.onClick.AddListener(OnClose);
      view.confirmButton.onClick.AddListener(OnClose);
      yield break;
    }

    protected void OnViewAdd()
    {
      this.engine.sound.Se.Play("_30990100", true);
    }

    void OnClose()
    {
      cht();
      RemoveSelf();
    }
  }
}
