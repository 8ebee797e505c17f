/*
 * Sets the attached UI Image to the sprite configured in the inspector for a skill id, taking the
 * first matching pair; an unknown id, or a pair without a sprite, leaves the current sprite
 * unchanged.
 */
using System.Linq;
using UnityEngine;
using Or.UI;

namespace Brirezo.Views.Territory {
  [RequireComponent(typeof(UnityEngine.UI.Image))]
  public class SkillIconSprite : MonoBehaviour {

    [System.Serializable]
    public class SkillIconSpritePair {
      public int skillId;
      public Sprite sprite; // 用意するスプライト
    }
    [SerializeField]
    private SkillIconSpritePair[] skillIconSprits;

    public void Initialize(int skillId) {
      var spritePair = skillIconSprits.Where(i => { return i.skillId == skillId; }).FirstOrDefault();
      if (spritePair == null) {
        return;
      }
      var sp = spritePair.sprite;
      if (sp != null) {
        GetComponent<UnityEngine.UI.Image>().sprite = sp;
      }
    }
  }
}
