/*
 * Holds the close and confirm buttons and the text showing the proposed name.
 */
namespace Brirezo.Views
{
  using UnityEngine;
  using UnityEngine.UI;
  using Brirezo.Core;

  public class ItemRenameConfirmView : Brirezo.Core.View
  {
    public Button closeButton = null;
    public Button confirmButton = null;
    public Text newName = null;
  }
}
