/*
 * Plays the result of a large boss equipment growth and lets the player acknowledge it or reroll.
 * OnViewLoad reads result_type and the equipment data from the notice in Args, fills the stat
 * display, sets up the reroll controls and plays an effect clip chosen by result_type. When the
 * clip ends, OnLWFPXPlayEndAction shows the main panel and a text clip. Confirm runs Waiting,
 * which either saves on the server and closes or hands off to the choice popup, whose answer
 * SaveWaiting saves before closing. SetReroll, OnReroll and OpenShop share the reroll fields, and
 * UpDateInfo refreshes them after an item purchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UniRx;
using Or.UI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Types;
using Brirezo.Views.Item;
using DI = Or.DI;

namespace Brirezo.Views
{
    public class LargeBossGateGrowPopupAction : Brirezo.Core.Action<LargeBossGateGrowPopupView>
    {
        private Args m_args = null;
        /// <summary>
        /// One of level_up, level_max, reroll or fix, as handled below; empty when the notice has
        /// no result_type.
        /// </summary>
        private string m_result_type = string.Empty;

        private JsonDictionary m_equipmentNotice = null;
        private JsonDictionary m_equipment = null;
        /// <summary>
        /// When set, a fix result opens the choice popup in Waiting instead of saving directly.
        /// </summary>
        private JsonDictionary m_temporarily_equipment = null;
        private JsonDictionary m_reroll_data = null;
        /// <summary>
        /// need_item and has_item of m_reroll_data, set in SetReroll and compared in OnReroll.
        /// </summary>
        private JsonDictionary m_Reroll_need_item = null;
        private JsonDictionary m_Reroll_has_item = null;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;

            m_equipmentNotice = m_args.equipmentNotice;

            if (m_equipmentNotice.ContainsKey("result_type"))
            {
                m_result_type = m_equipmentNotice["result_type"].ToString();
            }

            if (m_equipmentNotice.ContainsKey("equipment"))
            {
                m_equipment = (JsonDictionary)m_equipmentNotice["equipment"];

                var growicon = view.GrowItemIcon.GetComponent<LargeBossListItem>();
                growicon.SetLargeBossEquipments(m_equipment, false);
            }
            if (m_equipmentNotice.ContainsKey("temporarily_equipment"))
            {
                m_temporarily_equipment = (JsonDictionary)m_equipmentNotice["temporarily_equipment"];
            }
            if (m_equipmentNotice.ContainsKey("reroll_data"))
            {
                m_reroll_data = (JsonDictionary)m_equipmentNotice["reroll_data"];
            }

            // Filled before any clip plays, because OnLWFPXPlayEndAction later asks EqParam
            // whether the equipment grew.
            view.EqParam.setStatusParam(m_equipment);

            // With no result type the effect block is skipped, and the panels keep their state
            // from the view.
            if (m_result_type != string.Empty)
            {
                view.MainPopup.SetActive(false);
                view.EffectPopup.SetActive(true);

                if (m_result_type != "fix")
                {
                    // Reroll controls are set for every result except fix; SetReroll also turns
                    // them off itself for fix.
                    SetReroll(m_reroll_data);

                    if (m_result_type == "reroll")
                    {
                        // ペインは更新せず、リロールボタンに関わるSetRerollはボタン選択ポップに戻った際に上書きで更新する
                        dispatcher.BroadcastEvent("OnRerollUpdate");
                    }
                }

                //演出画面の再生開始
                GrowLwf();
            }

            view.confirmButton.OnClickAsObservable().Subscribe(_ => OnConfirm());
            view.rerollButton.OnClickAsObservable().Subscribe(_ => OnReroll());

            yield break;
        }

        /// <summary>
        /// Started by name from OnRerollItemBought. Fetches the current notice behind a loading
        /// modal, replaces m_equipment and refreshes the reroll controls unless the result is fix;
        /// the modal closes only after the request returns.
        /// </summary>
        private IEnumerator UpDateInfo()
        {
            DI.Container.Get<ModalService>().OpenLoading(null);

            var resNotice = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Commands.LargeBoss.GetEquipmentNotice(), resNotice);
            var JdictNotice = (JsonDictionary)resNotice.result;
            m_equipment = (JsonDictionary)(JdictNotice["equipment"]);

            if (JdictNotice.ContainsKey("reroll_data") && m_result_type != "fix")
            {
                SetReroll((JsonDictionary)JdictNotice["reroll_data"]);
            }

            DI.Container.Get<ModalService>().CloseLoading(false);
        }

        private void OnConfirm()
        {
            StartCoroutine(Waiting());
        }

        private IEnumerator Waiting()
        {
            bool isFix = false;
            bool isRemove = true;

            // Example: a level_up result whose delete response has both equipment and
            // temporarily_equipment opens the choice popup and keeps this one open; with equipment
            // but no temporarily_equipment it saves and closes with isFix true; without equipment
            // it closes with isFix false. An empty or unknown result type skips both branches and
            // closes with isFix false.
            if (m_result_type == "reroll" || m_result_type == "level_up" || m_result_type == "level_max")
            {
                var response = engine.rpc.ObtainResponse();
                yield return engine.rpc.CallWait(Commands.LargeBoss.DeleteEquipmentNotice(), response);
                var jdict = response.result;
                // The delete response is read only when it is a dictionary; otherwise the flags
                // keep their defaults and the popup closes.
                if (jdict != null && jdict.IsDictionary)
                {
                    var _Notices = (JsonDictionary)jdict;

                    // 装備更新されたかどうか
                    if (_Notices.ContainsKey("equipment"))
                    {
                        JsonDictionary _temp = null;
                        if (_Notices.ContainsKey("temporarily_equipment"))
                        {
                            _temp = (JsonDictionary)_Notices["temporarily_equipment"];
                        }

                        if (_temp != null)
                        {
                            isRemove = false;
                            ChiceEquipment();
                            isFix = true;
                        }
                        else
                        {
                            // ChoiceEquipmentSave(true) is called without a response object, and
                            // the popup closes once the call returns.
                            yield return engine.rpc.CallWait(Commands.LargeBoss.ChoiceEquipmentSave(true));
                            isRemove = true;
                            isFix = true;
                        }
                    }
                }
            }
            else if (m_result_type == "fix")
            {
                var _isFixEquipmentSave = true;


                // A fix result uses the temporarily_equipment from the notice loaded at start, not
                // a fresh server response.
                if (m_temporarily_equipment == null)
                {
                    yield return engine.rpc.CallWait(Commands.LargeBoss.ChoiceEquipmentSave(_isFixEquipmentSave));
                    isFix = true;
                    isRemove = true;
                }
                else
                {
                    isRemove = false;
                    ChiceEquipment();
                }
            }

            // When the choice popup was opened, SaveWaiting closes this popup instead.
            if (isRemove)
                RemoveSelf(new Result(isFix, false));
            yield return null;
        }

        /// <summary>
        /// Opens the choice popup with the whole notice and passes the isSave of its result to
        /// OnChoiceSave.
        /// </summary>
        private void ChiceEquipment()
        {
            var args = new LargeBossChoiceEquipmentPopupAction.Args(m_equipmentNotice);
            dispatcher.AddPopupAction<LargeBossChoiceEquipmentPopupAction>(
                args,
                null,
                r => {
                    var result = r as LargeBossChoiceEquipmentPopupAction.Result;
                    OnChoiceSave(result.isSave);
                });
        }

        private void OnChoiceSave(bool _isSave)
        {
            // Started by name so the flag can go in as the single coroutine argument.
            StartCoroutine("SaveWaiting", _isSave);
        }

        /// <summary>
        /// Sends the player's save choice, then closes with isFix true whether or not the player
        /// chose to save.
        /// </summary>
        private IEnumerator SaveWaiting(bool _isSave)
        {
            yield return engine.rpc.CallWait(Commands.LargeBoss.ChoiceEquipmentSave(_isSave));

            bool isFix = false;
            isFix = true;

            RemoveSelf(new Result(isFix, false));
            yield return null;
        }

        private void ButtonEnable(bool isEnable)
        {
            view.confirmButton.interactable = isEnable;
        }

        /// <summary>
        /// Stores the reroll data and gets the remaining count as can_reroll_count minus
        /// reroll_count. Example: 3 and 1 give 2, so the button is enabled and shows 2; 3 and 3
        /// give 0, and a can_reroll_count of 0 skips the subtraction, and in both cases the button
        /// is disabled and text_RerollNot is shown. Null data also leaves the button disabled.
        /// </summary>
        private void SetReroll(JsonDictionary _RerollDict)
        {
            m_reroll_data = _RerollDict;

            bool isButtonInteractable = false;
            int canRerollCount = 0; // リロール可能回数

            if (m_reroll_data != null)
            {
                m_Reroll_need_item = (JsonDictionary)m_reroll_data["need_item"];

                {
                    var _json = m_reroll_data["has_item"];
                    // A has_item that is not a dictionary is stored as null, and OnReroll treats
                    // that as owning none of the item.
                    if (!_json.IsDictionary)
                    {
                        m_Reroll_has_item = null;
                    }
                    else
                    {
                        m_Reroll_has_item = (JsonDictionary)m_reroll_data["has_item"];
                    }
                }

                if (m_reroll_data != null && (int)m_reroll_data["can_reroll_count"] > 0)
                {
                    canRerollCount = (int)m_reroll_data["can_reroll_count"] - (int)m_reroll_data["reroll_count"];

                    if (canRerollCount > 0)
                    {
                        isButtonInteractable = true;
                    }
                }
            }

            // 確定した場合はリロールボタン非表示
            if (m_result_type == "fix")
            {
                // A fix result disables the button and hides both texts, whatever the counts
                // computed above.
                view.rerollButton.interactable = false;
                view.text_Caution.SetActive(false);
                view.text_RerollNot.SetActive(false);
            }
            // ノーティスからリロールボタンが表示されなくなるまで
            else
            {
                view.rerollButton.interactable = isButtonInteractable;
                if (isButtonInteractable)
                {
                    view.text_Caution.SetActive(true);
                    view.text_RerollNot.SetActive(false);
                    view.text_CanRerollCount.text = canRerollCount.ToString();
                }
                else
                {
                    view.text_Caution.SetActive(false);
                    view.text_RerollNot.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Opens the reroll confirm popup; a non-null result means the player agreed. The item
        /// count is then checked: with quantity 1 and need_quantity 2 the shop opens, while with 2
        /// and 2 this popup closes with isRerollClose true.
        /// </summary>
        private void OnReroll()
        {
            var args = new LargeBossRerollConfirmPopupAction.Args(m_reroll_data);
            dispatcher.AddPopupAction<LargeBossRerollConfirmPopupAction>(
                args,
                null,
                r => {
                    if (r != null)
                    {
                        // 所持チェック
                        if (m_Reroll_has_item != null)
                        {
                            // SetReroll sets m_Reroll_need_item in the same call that sets
                            // m_Reroll_has_item, so it is available whenever has_item is.
                            if ((int)m_Reroll_has_item["quantity"] < (int)m_Reroll_need_item["need_quantity"])
                            {
                                OpenShop();
                            }
                            else
                            {
                                // 遷移先に飛ばすためGestoble本体ポップを閉じる
                                RemoveSelf(new Result(false, true));
                                return;
                            }
                        }
                        else
                        {
                            OpenShop();
                        }
                    }
                });
        }

        /// <summary>
        /// Opens the reroll item shop; its close callback does nothing, and refreshing after a
        /// purchase goes through OnRerollItemBought.
        /// </summary>
        private void OpenShop()
        {
            var args2 = new LargeBossGateRerollShopAction.Args(m_reroll_data);
            dispatcher.AddPopupAction<LargeBossGateRerollShopAction>(
                args2,
                null,
                r => {
                    return;
                });
        }

        public void OnRerollItemBought()
        {
            StartCoroutine("UpDateInfo");
        }

        /// <summary>
        /// Maps the result type to an effect clip and sound: level_up and level_max play the win
        /// clip, reroll plays the retry clip, and fix plays the lose clip and hides the reroll
        /// button. Any other type plays no clip and hides the effect panel.
        /// </summary>
        private void GrowLwf()
        {
            if (m_result_type == "level_up" || m_result_type == "level_max")
            {
                GrowLwfInit("accessory_grow_win");
                PlaySe(SystemSoundType.Codes.GROW_WIN_01F);
            }
            else if (m_result_type == "reroll")
            {
                GrowLwfInit("accessory_mc_retry_LvUP");
            }
            else if (m_result_type == "fix")
            {
                GrowLwfInit("accessory_grow_lose");
                PlaySe(SystemSoundType.Codes.GROW_LOSE);
                view.rerollButton.gameObject.SetActive(false);
            }
            else
            {
                view.EffectPopup.SetActive(false);
            }
        }

        private void GrowLwfInit(string _ClipName)
        {
            view.EffectPopup.SetActive(true);
            view.MainPopup.SetActive(false);
            // When the clip ends, OnLWFPXPlayEndAction runs and switches back to the main panel.
            view.lwfGrow.FinalizeEvent += OnLWFPXPlayEndAction;
            view.lwfGrow.MovieClip = _ClipName;

            if (_ClipName == "accessory_grow_win")
            {
                // Se
                  var _growWinDelayTime = new int[1] {35};
                  // The two arrays are paired by position; here 35 goes with GROW_WIN_35F.
                  var _growWinDelaySE = new SystemSoundType.Codes[1] {SystemSoundType.Codes.GROW_WIN_35F};
                view.lwfGrow.setSounds(_growWinDelayTime, _growWinDelaySE);
            }
            else if (_ClipName == "accessory_mc_retry_LvUP")
            {
                // Two pairs, 19 with LARGEBOSS_REROLL_19F and 60 with LARGEBOSS_REROLL_60F, kept
                // in the same length and order so each number lines up with its code.
                var _rerollDelayTime = new int[2] { 19, 60 };
                var _rerollDelaySE = new SystemSoundType.Codes[2] { SystemSoundType.Codes.LARGEBOSS_REROLL_19F, SystemSoundType.Codes.LARGEBOSS_REROLL_60F };
                view.lwfGrow.setSounds(_rerollDelayTime, _rerollDelaySE);
            }

            // Init runs last, after the clip and sounds are set.
            view.lwfGrow.Init();
        }

        /// <summary>
        /// Plays a text clip on lwfText; the end of this clip is also routed to
        /// OnLWFPXPlayEndAction.
        /// </summary>
        private void textLwfInit(string _ClipName)
        {
            view.lwfText.FinalizeEvent += OnLWFPXPlayEndAction;
            view.lwfText.MovieClip = _ClipName;
            view.lwfText.Init();            
        }

        /// <summary>
        /// Shows the main panel again; then, if EqParam reports growth, plays the text clip and
        /// sound for the result type and shows the stat arrows. isNewGet is false only for fix, so
        /// a fix result shows the arrows as not newly obtained.
        /// </summary>
        public void OnLWFPXPlayEndAction(string MovieClipName = "")
        {
            view.EffectPopup.SetActive(false);
            view.MainPopup.SetActive(true);

            // 初期値はペインからなので成長しているか否か
            bool isGrowth = view.EqParam.getIsGrowth();
            // 装備が獲得されているか
            bool isNewGet = true;
            
            if (m_result_type == "fix")
            {
                isNewGet = false;
            }

            if (isGrowth)
            {
                //演出画面のLflanimを再生
                if (m_result_type == "level_up")
                {
                    textLwfInit("accessory_grow_up");
                    PlaySe(SystemSoundType.Codes.GROW_UP);
                }
                else if (m_result_type == "level_max")
                {
                    textLwfInit("accessory_grow_max");
                    PlaySe(SystemSoundType.Codes.GROW_MAX);
                }
                else if (m_result_type == "fix")
                {
                    textLwfInit("accessory_grow_end");
                    PlaySe(SystemSoundType.Codes.GROW_END);
                }
                else if (m_result_type == "reroll")
                {
                    textLwfInit("accessory_font_retry_LvUP");
                    PlaySe(SystemSoundType.Codes.GROW_UP);
                }

                view.EqParam.upArrowLWF(m_equipment, isNewGet);
            }
        }

        private void PlaySe(SystemSoundType.Codes _codes)
        {
            DI.Container.Get<SoundService>().Se.Play(_codes, true);
        }

        public class Args : ActionArgs
        {
            public readonly JsonDictionary equipmentNotice;

            public Args(JsonDictionary _equipmentNotice)
            {
                equipmentNotice = _equipmentNotice;
            }
        }

        /// <summary>
        /// isFix is true when a save request was sent before closing; isRerollClose is true only
        /// when OnReroll closes this popup to continue to the reroll.
        /// </summary>
        public class Result : ActionResult
        {
            public bool isFix;

            /// <summary>
            /// リロールを完了した場合の判定
            /// </summary>
            public bool isRerollClose;

            public Result(bool _isFix, bool _isRerollClose = false)
            {
                isFix = _isFix;
                isRerollClose = _isRerollClose;
            }
        }
    }
}
