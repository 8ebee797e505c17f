/*
 * Fields for the rename popup: the buttons, the current name with an optional suffix, the name
 * input, and an error line.
 */
namespace Brirezo.Views
{
  using UnityEngine;
  using UnityEngine.UI;
  using Brirezo.Core;

  public class ItemRenameInputView : Brirezo.Core.View
  {
    public Button closeButton = null;
    public Button confirmButton = null;
    public Text currentName = null;
    public GameObject nameSuffix = null;
    public InputField newName = null;
    public Text error = null;
  }
}
