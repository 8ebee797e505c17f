/*
 * Fills the purchase result popup from the item and quantity passed in Args, then broadcasts that
 * the shop purchase was confirmed.
 */
using System.Collections;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Helpers;

namespace Brirezo.Views
{
  public class Event17111701ShopOrderResultAction : Action<Event17111701ShopOrderResultView>
  {
    public class Args : ActionArgs
    {
      public JsonDictionary item;
      public int quantity;

      public Args(JsonDictionary item, int quantity)
      {
        this.item = item;
        this.quantity = quantity;
      }
    }

    #region private

    private Args _args;

    #endregion

    #region View event listeners

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      _args = eventData.args as Args;

      view.itemName.text = (string)_args.item["name"];
      view.caution.SetActive(false);
      // Item type 4 is the only case that shows the caution panel; the same type value is read as
      // a string for the category selector.
      if ((int)_args.item["type"] == 4) {
        view.caution.SetActive(true);
      }
      view.quantity.number = _args.quantity;
      view.category.selectedKey = (string)_args.item["type"];
      view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));

      // Both buttons just close this popup; nothing else differs between cancel and confirm here.
      view.cancelButton.onClick.AddListener(RemoveSelf);
      view.confirmButton.onClick.AddListener(RemoveSelf);
      // The broadcast happens on load, before the player presses either button.
      dispatcher.BroadcastEvent("OnEvent17111701ShopConfirmed");

      yield break;
    }

    private void OnViewAdd()
    {
    }

    private void OnViewRemove()
    {
    }

    #endregion
  }
}
