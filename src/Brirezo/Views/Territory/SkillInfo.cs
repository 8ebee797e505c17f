/*
 * Runs the skill equip screen. It lists owned skills under attack, support and recovery groups and
 * shows the quest skill slots, so the player can pick a slot and a skill to equip, or empty a
 * slot. Slot and skill buttons report clicks through events wired in Start and SetSkills. The two
 * selected references drive which action buttons are enabled. Each equip or unequip sends an RPC,
 * then ViewReset refetches slots and skills and rebuilds both lists. A 0.3 second m_clicked window
 * drops clicks that arrive too close together.
 */
using DI = Or.DI;
namespace Brirezo.Views.Territory {
  using System.Collections;
  using System.Linq;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.UI;
  using UniRx;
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

  public class SkillInfo : MonoBehaviour {

    List<SkillButton> m_skillButtonList = new List<SkillButton>();
    public List<SkillSlotButton> skillSlotButtonList = new List<SkillSlotButton>();
    private SkillButton m_selectSkillButton;
    private SkillSlotButton m_selectSkillSlotButton;
    public GameObject slotTitle;
    public GameObject slotButtonGroup;

    public Transform attackSkillGroupContent;
    public Transform supportSkillGroupContent;
    public Transform recoverySkillGroupContent;

    public Button removeButton;
    public Button changeButton;

    public GameObject skillButtonPrefab;

    public SkillDetail skillDetail;

    /// <summary>
    /// WaiteButton sets this for 0.3 seconds after an accepted click; while it is true, the click
    /// handlers return early.
    /// </summary>
    bool m_clicked;

    Engine engine;

    bool isSkillSlotButtonSelected;

    /// <summary>
    /// Set when a long press starts, so the click that follows on release is swallowed instead of
    /// selecting the skill.
    /// </summary>
    bool isLongPressed;

    SkillButton InfoSkillButton;

    Coroutine m_skillDetailCoroutine;

    /// <summary>
    /// Both action buttons start disabled until a selection enables them. The engine is fetched
    /// here because the RPC coroutines read engine.rpc.
    /// </summary>
    void Start() {
      removeButton.interactable = false;
      changeButton.interactable = false;

      engine = DI.Container.Get<Engine>();
      foreach (SkillSlotButton button in skillSlotButtonList) {
        button.ClickSlotButtonEvent += OnClickSkillSlotButton;
      }
      removeButton.OnClickAsObservable().Subscribe(_ => OnClickRemoveButton());
      changeButton.OnClickAsObservable().Subscribe(_ => OnClickChangeButton());
    }

    /// <summary>
    /// Entries are assigned to slot buttons by position, so setSkills must not hold more entries
    /// than skillSlotButtonList, and any extra buttons keep their old data. Every assigned slot
    /// loses its highlight. Returning null lets a caller yield on this for one frame.
    /// </summary>
    public Coroutine SetSkillSlot(JsonCollection setSkills) {
      for (int i = 0; i < setSkills.Count; i++) {
        var itemDic = setSkills[i].dictionary;
        skillSlotButtonList[i].SetSkillSlotButton(itemDic);
        skillSlotButtonList[i].selectImg.SetActive(false);
      }
      return null;
    }

    void OnClickSkillSlotButton(SkillSlotButton button) {
      if (m_clicked) return;
      setIsButtonClick();

      //SkillSlotSelect
      if (m_selectSkillSlotButton != null && button.slotNumber == m_selectSkillSlotButton.slotNumber) {
        removeButton.interactable = false;
        foreach (SkillSlotButton i in skillSlotButtonList) {
          i.selectImg.SetActive(false);
        }
        m_selectSkillSlotButton = null;
        isSkillSlotButtonSelected = false;
        setChangeButton();
        return;
      }
      m_selectSkillSlotButton = skillSlotButtonList.Where(i => { return i.slotNumber == button.slotNumber; }).FirstOrDefault();
      foreach (SkillSlotButton i in skillSlotButtonList) {
        i.selectImg.SetActive(false);
      }
      m_selectSkillSlotButton.selectImg.SetActive(true);
      if (m_selectSkillSlotButton.isSetSkill) {
        removeButton.interactable = true;
      } else {
        removeButton.interactable = false;
      }
      isSkillSlotButtonSelected = true;
      setChangeButton();
    }
    /// <summary>
    /// Change is enabled only when a slot is highlighted and the chosen skill button reports itself
    /// selected; with no chosen skill it stays disabled.
    /// </summary>
    private void setChangeButton() {
      if (m_selectSkillButton != null) {
        if (isSkillSlotButtonSelected && m_selectSkillButton.isSelected) {
          changeButton.interactable = true;
        } else {
          changeButton.interactable = false;
        }
      } else {
        changeButton.interactable = false;
      }
    }

    public Coroutine SetSkills(JsonCollection skillsInfo) {
      //所持スキル一覧を消す
      for (int i = 0; i < attackSkillGroupContent.childCount; i++) {
        Destroy(attackSkillGroupContent.GetChild(i).gameObject);
      }
      for (int i = 0; i < supportSkillGroupContent.childCount; i++) {
        Destroy(supportSkillGroupContent.GetChild(i).gameObject);
      }
      for (int i = 0; i < recoverySkillGroupContent.childCount; i++) {
        Destroy(recoverySkillGroupContent.GetChild(i).gameObject);
      }

      m_skillButtonList.Clear();
      foreach (JsonDictionary itemInfo in skillsInfo) {
        var itemButton = GameObject.Instantiate(skillButtonPrefab);
        
        // skill_type "0" goes to support, "1" to attack and "2" to recovery; any other value
        // leaves the button unparented, but it is still listed and wired.
        switch (itemInfo["skill_type"].ToString()) {
          case "0":
          itemButton.transform.SetParent(supportSkillGroupContent, false);
          break;
          case "1":
          itemButton.transform.SetParent(attackSkillGroupContent, false);
          break;
          case "2":
          itemButton.transform.SetParent(recoverySkillGroupContent, false);
          break;
          default:
          break;
        }
        
        itemButton.GetComponent<SkillButton>().SetSkillButton(itemInfo);
        itemButton.GetComponent<SkillButton>().ClickSkillEvent += OnClickSkillButton;
        itemButton.GetComponent<SkillButton>().LongPressingEvent += OnLongPressing;
        itemButton.GetComponent<SkillButton>().LongPressedEvent += OnLongPressed;
        m_skillButtonList.Add(itemButton.GetComponent<SkillButton>());
      }
      isSkillSlotButtonSelected = false;
      return null;
    }

    void OnClickSkillButton(SkillButton button) {
      if (m_clicked) return;
      setIsButtonClick();
      // The click that ends a long press is used up here, and the flag is cleared so the next
      // click works normally.
      if (isLongPressed) {
        isLongPressed = false;
        return;
      }
      //装備済みは触れないように
      if (false == button.isLearned || true == button.isSlot) return;
      if (!isLongPressed) {
        DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLICK);
        //SkillSelect
        if (m_selectSkillButton != null && button.skillInfo["player_skill_id"] == m_selectSkillButton.skillInfo["player_skill_id"]) {
          // Reaching this point means the already chosen skill was clicked again: every button is
          // unselected and the choice is dropped.
          foreach (SkillButton i in m_skillButtonList) {
            i.setSelect(false);
          }
          m_selectSkillButton = null;
          setChangeButton();
          return;
        }
        // Selection goes by player_skill_id, so the chosen entry is the first listed button that
        // carries that id.
        m_selectSkillButton = m_skillButtonList.Where(i => { return i.skillInfo["player_skill_id"] == button.skillInfo["player_skill_id"]; }).FirstOrDefault();
        foreach (SkillButton i in m_skillButtonList) {
          i.setSelect(false);
        }
        m_selectSkillButton.setSelect(true);
        setChangeButton();
      }
    }

    /// <summary>
    /// Records the held button and starts the detail coroutine; the handle is kept so OnLongPressed
    /// can cancel a pending show.
    /// </summary>
    void OnLongPressing(SkillButton skillButton) {
      isLongPressed = true;
      InfoSkillButton = skillButton;
      m_skillDetailCoroutine = StartCoroutine(SetSkillDetail());
    }
    /// <summary>
    /// The panel is filled and positioned at once but made visible only 0.2 seconds later; a
    /// release before then stops the coroutine, so the panel never appears.
    /// </summary>
    IEnumerator SetSkillDetail() {
      isLongPressed = true;
      skillDetail.SetSkillDetail(InfoSkillButton.skillInfo, InfoSkillButton.gameObject);
      yield return new WaitForSeconds(0.2f);
      skillDetail.gameObject.SetActive(true);
      yield break;
    }

    /// <summary>
    ///効果詳細を非表示
    /// </summary>
    void OnLongPressed() {
      if (m_skillDetailCoroutine != null) StopCoroutine(m_skillDetailCoroutine);
      skillDetail.gameObject.SetActive(false);
    }

    /// <summary>
    ///Buttonを選択不可に
    /// </summary>
    private void ChangeButtonReset() {
      changeButton.interactable = false;
      removeButton.interactable = false;
    }

    ///装備から外すボタン
    void OnClickRemoveButton() {
      // An empty slot (player_skill_id 0) is rejected before the debounce starts, so that click
      // does not block the next one for 0.3 seconds.
      if (m_selectSkillSlotButton == null || (int)m_selectSkillSlotButton.skillInfo["player_skill_id"] == 0) { return; }
      if (m_clicked) return;
      setIsButtonClick();
      // Both actions are disabled while the request runs. ViewReset does not enable them again, so
      // they stay off until the next selection.
      ChangeButtonReset();
      StartCoroutine(UnsetQuestSlot());
    }

    ///装備から外すボタン
    IEnumerator UnsetQuestSlot() {
      DI.Container.Get<ModalService>().OpenLoading();
      DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CANCEL);
      var response = engine.rpc.ObtainResponse();
      // slotNumber is read here, before ViewReset sets the selected slot to null.
      yield return engine.rpc.CallWait(Commands.PlayerSkill.UnsetQuestSlot(m_selectSkillSlotButton.slotNumber), response);
      yield return StartCoroutine(ViewReset());
      DI.Container.Get<ModalService>().CloseLoading(false);
      yield break;
    }

    ///装備を変更するボタン
    void OnClickChangeButton() {
      // Both a chosen skill and a chosen slot are needed; otherwise the click is ignored without
      // starting the debounce.
      if (m_selectSkillButton == null || m_selectSkillSlotButton == null) { return; }
      if (m_clicked) return;
      setIsButtonClick();
      ChangeButtonReset();
      StartCoroutine(SetQuestSlots());
    }

    ///装備を変更するボタン
    IEnumerator SetQuestSlots() {
      DI.Container.Get<ModalService>().OpenLoading();
      var response = engine.rpc.ObtainResponse();
      yield return engine.rpc.CallWait(Commands.PlayerSkill.SetQuestSlot(m_selectSkillSlotButton.slotNumber, (int)m_selectSkillButton.skillInfo["player_skill_id"]), response);
      DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.EQUIPMENT_CHANGE);
      yield return StartCoroutine(ViewReset());
      DI.Container.Get<ModalService>().CloseLoading(false);
      yield break;
    }

    /// <summary>
    ///サーバからデータ取得から一覧更新までの処理まとめ
    /// </summary>
    /// <returns>The view reset.</returns>
    IEnumerator ViewReset() {
      m_selectSkillButton = null;
      m_selectSkillSlotButton = null;
      var response = engine.rpc.ObtainResponse();
      // One response object serves both the slot call and the skill call; the slots are applied
      // before the second call overwrites it.
      yield return engine.rpc.CallWait(Commands.PlayerSkill.GetQuestSlots(), response);
      yield return SetSkillSlot(response.result.collection);
      // When this status check is true only quest skills are fetched; otherwise all skills are.
      if (engine.user.status.isLARGE_BOSS_RELEASE()) {
        yield return engine.rpc.CallWait(Commands.PlayerSkill.GetQuest(), response);
      } else {
        yield return engine.rpc.CallWait(Commands.PlayerSkill.GetAll(), response);
      }
      yield return SetSkills(response.result.collection);
      yield break;
    }

    IEnumerator WaiteButton() {
      m_clicked = true;
      yield return new WaitForSeconds(0.3f);
      m_clicked = false;
    }

    void setIsButtonClick() {
      StopCoroutine(WaiteButton());
      StartCoroutine(WaiteButton());
    }
  }
}
