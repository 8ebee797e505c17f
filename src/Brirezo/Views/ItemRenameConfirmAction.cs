/*
 * Popup that shows a proposed new name. On confirm it closes and raises ConfirmedEvent; the close
 * button only closes it. Args carries the name to show.
 */
namespace Brirezo.Views
{
  using System;
  using System.Collections;
  using Brirezo.Core;

  public class ItemRenameConfirmAction : Core.Action<ItemRenameConfirmView>
  {
    public class Args : Core.ActionArgs
    {
      public string newName = null;

      public Args(string newName)
      {
        this.newName = newName;
      }
    }

    /// <summary>
    /// Starts with an empty handler, so raising it with no subscribers does not throw.
    /// </summary>
    public event System.Action ConfirmedEvent = delegate {};

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      view.newName.text = (eventData.args as Args).newName;

      view.closeButton.onClick.AddListener(RemoveSelf);
      view.confirmButton.onClick.AddListener(OnClickConfirm);
      yield break;
    }

    private void OnClickConfirm()
    {
      RemoveSelf();
      ConfirmedEvent();
    }

    private void OnViewAdd()
    {
    }

    private void OnViewRemove()
    {
    }
  }
}
