/*
 * Shows a shooting outcome popup for one item and a quantity taken from Args at load. The item
 * name appears in both caption and body, along with the count, type key and icon. Cancel and
 * confirm both run OnClose, which invokes the handlers added through ConfirmedEvent and then
 * removes the popup.
 */
using System.Collections;
using Brirezo.Core;
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class ShootingFalseAction : Action<ShootingFalseView>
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
    /// Backing delegate for ConfirmedEvent; the add and remove accessors combine handlers into it
    /// and detach them from it.
    /// </summary>
    private System.Action chs;

    public event System.Action ConfirmedEvent
    {
      add { chs += value; }
      remove { chs -= value; }
    }

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {

      _args = eventData.args as Args;
      view.captionItemName.text = (string)_args.item["item_name"];
      view.itemName.text = (string)_args.item["item_name"];

      view.quantity.number = _args.quantity;

      view.category.selectedKey = (string)_args.item["type"];

      view.itemIcon.Load(Helpers.ImageHelper.GetItemIconPath((int)_args.item["image_id"]));

      view.cancelButton.onClick.AddListener(OnClose);
      view.confirmButton.onClick.AddListener(OnClose);
      yield break;
    }

    protected void OnViewAdd()
    {
    }

    protected void OnViewRemove()
    {
    }

    void OnClose()
    {
      // Handlers run before the popup removes itself.
      chs();
      RemoveSelf();
    }

  }
}
