/*
 * Sets the attached UI Image to the configured background whose looks level and replacement name
 * both match, taking the first match; with no match, or a match without a sprite, the image keeps
 * its current sprite.
 */
using System.Linq;
using UnityEngine;
using Or.UI;

namespace Brirezo.Views.Territory {
  [RequireComponent(typeof(UnityEngine.UI.Image))]
  public class TerritoryBg : MonoBehaviour {

    [System.Serializable]
    public class TerritoryBgPair {
      public int looksLevel;
      public string replacementName;
      public Sprite sprite; // 用意するスプライト
    }
    [SerializeField]
    private TerritoryBgPair[] territoryBgs;

    public void Initialize(int looksLevel, string replacementName) {
      var Territory = territoryBgs.Where(i => { return i.looksLevel == looksLevel && i.replacementName == replacementName; }).FirstOrDefault();
      if (Territory == null) {
        return;
      }
      var sp = Territory.sprite;
      if (sp != null) {
        GetComponent<UnityEngine.UI.Image>().sprite = sp;
      }
    }
  }
}
