/*
 * Fills a detail text with a skill's description and moves this panel over the given button,
 * raising it by the button's sizeDelta height less 10 units.
 */
namespace Brirezo.Views.Territory {
  using UnityEngine;
  using UnityEngine.UI;
  using Or;
  using Or.UI;
  using Or.DI;
  using Or.Serialization;
  using Brirezo.Services;
  using Brirezo.Commands;
  using Brirezo.Models;
  using Brirezo.Views;
  using Brirezo.Components;
  using Brirezo.Types;
  using Brirezo.Core;
  using UniRx;

  public class SkillDetail : MonoBehaviour {

    public Text detail;
    public Transform skillButton;

    public void SetSkillDetail(JsonDictionary skillInfo, GameObject button) {
      detail.text = (string)skillInfo["description"];
      skillButton = button.transform;
      RectTransform buttonRectTransform = skillButton as RectTransform;
      // For example, a button 80 units tall places the panel 70 units above the button's pivot.
      var buttonY = buttonRectTransform.sizeDelta.y - 10;
      transform.position = new Vector3(skillButton.position.x, skillButton.position.y + buttonY, skillButton.position.z);
    }
  }
}
