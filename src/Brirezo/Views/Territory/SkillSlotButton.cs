/*
 * Shows one quest skill slot. It keeps the slot's data dictionary, sets its icon from
 * player_skill_id and raises ClickSlotButtonEvent with itself when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Or.UI;
using Brirezo.Components;
using UniRx;
using System;

namespace Brirezo.Views.Territory {
  public class SkillSlotButton : MonoBehaviour {
    public int slotNumber;
    public JsonDictionary skillInfo {
      get; private set;
    }
    public PlayerSkillIcon icon;
    public Button button;
    public GameObject selectImg;

    public bool isSetSkill;

    public event Action<SkillSlotButton> ClickSlotButtonEvent;


    void Start() {
      button.OnClickAsObservable().Subscribe(_ => OnClickButton());
    }
    /// <summary>
    /// A player_skill_id of 0 marks an empty slot and leaves isSetSkill false; returning null lets
    /// callers yield on this.
    /// </summary>
    public Coroutine SetSkillSlotButton(JsonDictionary dic) {
      skillInfo = dic;

      //スキルIDを入れると変更される
      icon.Initialize((int)dic["player_skill_id"], false);

      //セットしてるかどうか判定
      if ((int)dic["player_skill_id"] != 0) {
        isSetSkill = true;
      } else {
        isSetSkill = false;
      }

      return null;
    }

    void OnClickButton() {
      if (ClickSlotButtonEvent != null) ClickSlotButtonEvent(this);
    }
  }
}
