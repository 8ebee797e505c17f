/*
 * Shows an office building panel in one of five modes chosen by Args.type: "info", "levelup",
 * "skill", "party" or "chara". OnViewLoad keeps the view transparent and fetches the building by
 * the building_id under officeInfo["current"]. Initialized then stores the user status and fills
 * the panel for the mode, after which the background loads and the view is shown. In level-up mode
 * an upgrade request is sent and the action closes on reply. Party and chara modes open an
 * upper-limit release popup for research "9002" or "9001"; when it closes, the building is fetched
 * again and the panel is refreshed, or the action is removed once level equals max_level.
 */
using UnityEngine;
using System.Collections;
using Brirezo.Core;
using Brirezo.Net;
using Or.Serialization;
using Brirezo.Views.Territory;
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Models;

namespace Brirezo.Views
{
    public class OfficeBuildingAction : Action<OfficeBuildingView>
    {
        public class Args : ActionArgs
        {
            public readonly JsonDictionary officeInfo;
            public readonly string type;
            /// <summary>
            /// When true, OnViewAdd hides bg and title.
            /// </summary>
            public readonly bool hideFlg;

            public Args(JsonDictionary officeInfo, string type, bool hide)
            {
                this.officeInfo = officeInfo;
                this.type = type;
                this.hideFlg = hide;
            }
        }

        private Args m_args;
        private JsonDictionary m_officeInfo;
        private UserStatus m_status;
        private JsonDictionary m_selectSkillInfo;

        public OfficeBuildingAction()
        {

        }

        protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // Alpha 0 keeps the view invisible until the building data and background are loaded;
            // it is set to 1 at the end.
            view.canvasGroup.alpha = 0;

            m_args = eventData.args as Args;

            var response = engine.rpc.ObtainResponse();
            // From here m_officeInfo holds the server's reply, not the caller's officeInfo, which
            // is used only for the building id.
            yield return engine.rpc.CallWait(Brirezo.Commands.Territory.GetBuilding((string)m_args.officeInfo["current"]["building_id"]), response);
            m_officeInfo = (JsonDictionary)response.result;

            // Must follow the fetch, since every mode reads m_officeInfo, and precede
            // setUserStatus, since it assigns m_status.
            Initialized();

            view.background.setUserStatus(m_status);
            yield return view.background.LoadWait();

            view.canvasGroup.alpha = 1;

            yield break;
        }

        private void OnViewAdd()
        {
           // Only levelup mode keeps the arrow and attaches its movie; every other mode hides it.
           if (m_args.type == "levelup")
            {
                view.levelUp.arrow.AttachMovie("arrow_territory_main_MC")
                               .GotoAndPlay(1);
            }
            else
            {
                view.levelUp.arrow.gameObject.SetActive(false);
            }

           if(m_args.hideFlg == true)
           {
                view.bg.SetActive(false);
                view.title.SetActive(false);
            }
        }

        private void OnViewRemove()
        {
            
        }

        /// <summary>
        /// An unrecognised type fills no panel but still wires the close button.
        /// </summary>
        private void Initialized()
        {
            m_status = engine.user.status;

            view.DisabledObj();

            if (m_args.type == "info")
            {
                SetOfficeInfo();
            }
            else if (m_args.type == "levelup")
            {
                SetLevelUpInfo();
            }
            else if (m_args.type == "skill")
            {
                // Runs as a separate coroutine, so OnViewLoad does not wait for it; the skill
                // panel is activated only after both fetches finish.
                StartCoroutine(SetPlayerSkills());
            }
            else if (m_args.type == "party")
            {
                SetPartyUpInfo();
            }
            else if (m_args.type == "chara")
            {
                SetCharaUpInfo();
            }

            view.closeButton.onClick.AddListener(() => OnClickCloseButton());
        }

        private void SetOfficeInfo()
        {
            view.officeInfo.gameObject.SetActive(true);
            view.officeInfo.Initialize(m_officeInfo, m_status);
        }

        private void SetLevelUpInfo()
        {
            view.levelUp.arrow.gameObject.SetActive(true);
            view.levelUp.arrow.Load("lwf/sp_arrow_territory_right.lwfdata/sp_arrow_territory_right");

            view.levelUp.gameObject.SetActive(true);
            view.levelUp.InitializeSetting(m_officeInfo, engine.user.resource,m_status);

            view.levelUp.button.onClick.AddListener(() => OnClickLevelUpButton());
        }

        private void OnClickLevelUpButton()
        {
            TerritoryUpgradeBuilding();
        }

        private void TerritoryUpgradeBuilding()
        {
            // Asks for the level given under "next" for this building.
            engine.rpc.Call(
                Brirezo.Commands.Territory.UpgradeBuilding((string)m_officeInfo["current"]["building_id"], (int)m_officeInfo["next"]["level"]), OnRpcTerritoryUpgradeBuilding);
        }

        /// <summary>
        /// The reply is not read; any reply closes the action.
        /// </summary>
        private void OnRpcTerritoryUpgradeBuilding(JsonObject result)
        {
            RemoveSelf();
        }

        /// <summary>
        /// Fetches slots, then the skill list, reusing one response object for the calls. The list
        /// comes from GetQuest when isLARGE_BOSS_RELEASE is true, otherwise from GetAll.
        /// </summary>
        private IEnumerator SetPlayerSkills()
        {
            JsonCollection skillSlots;
            JsonCollection allSkils;

            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Commands.PlayerSkill.GetQuestSlots(), response);
            skillSlots = (JsonCollection)response.result;
            yield return view.skill.SetSkillSlot(skillSlots);

            if(m_status.isLARGE_BOSS_RELEASE() == true)
            {
                yield return engine.rpc.CallWait(Commands.PlayerSkill.GetQuest(), response);
            }
            else
            {
                yield return engine.rpc.CallWait(Commands.PlayerSkill.GetAll(), response);
            }
            
            allSkils = (JsonCollection)response.result;
            yield return view.skill.SetSkills(allSkils);

            view.skill.gameObject.SetActive(true);
        }

        private void TerritoryGetBuilding()
        {
            engine.rpc.Call(Brirezo.Commands.Territory.GetBuilding((string)m_officeInfo["current"]["building_id"]), OnRpcTerritoryGetBuilding);
        }

        /// <summary>
        /// Reached after the release popup closes; replaces m_officeInfo with fresh data before
        /// deciding whether to refresh or close.
        /// </summary>
        private void OnRpcTerritoryGetBuilding(JsonObject result)
        {
            m_officeInfo = (JsonDictionary)result;

            if (m_args.type == "party")
            {
                // A null current falls back to level 0 and max_level from next. Example: current
                // level 3 with max_level 3 removes the action; no current with next max_level 3
                // gives 0 != 3, so the panel is refreshed.
                JsonDictionary current = (JsonDictionary)m_officeInfo["researches"]["9002"]["current"];
                JsonDictionary next = (JsonDictionary)m_officeInfo["researches"]["9002"]["next"];
                int level = 0;
                int maxLevel = 3;
                if (current != null)
                {
                    level = (int)current["level"];
                    maxLevel = (int)current["max_level"];
                }
                else
                {
                    level = 0;
                    maxLevel = (int)next["max_level"];
                }

                if (level == maxLevel)
                {
                    RemoveSelf();
                }
                else
                {
                    SetPartyUpInfo();
                }
            }
            else if (m_args.type == "chara")
            {
                JsonDictionary current = (JsonDictionary)m_officeInfo["researches"]["9001"]["current"];
                JsonDictionary next = (JsonDictionary)m_officeInfo["researches"]["9001"]["next"];
                // Both starting values are overwritten by either branch below.
                int level = 1;
                int maxLevel = 20;
                if (current != null)
                {
                    level = (int)current["level"];
                    maxLevel = (int)current["max_level"];
                }
                else
                {
                    level = 0;
                    maxLevel = (int)next["max_level"];
                }

                if (level == maxLevel)
                {
                    RemoveSelf();
                }
                else
                {
                    SetCharaUpInfo();
                }
            }
        }

        private void SetPartyUpInfo()
        {
            view.partyUp.gameObject.SetActive(true);
            view.partyUp.SetPartyUpInfo((JsonDictionary)m_officeInfo["researches"]["9002"]);
            // Clearing first matters because this method runs again after every refresh, and
            // AddListener alone would stack another handler each time.
            view.partyUp.selector.getButton().onClick.RemoveAllListeners();
            view.partyUp.selector.getButton().onClick.AddListener(() => OnClickUpperLimitRelease((JsonDictionary)m_officeInfo["researches"]["9002"]));

        }

        private void SetCharaUpInfo()
        {
            // The button listener is set inside onCreateComplete, assigned before the panel is
            // activated and filled; it also clears listeners first so repeated refreshes leave one
            // handler.
            view.charaUp.onCreateComplete = () =>
            {
                view.charaUp.selector.getButton().onClick.RemoveAllListeners();
                view.charaUp.selector.getButton().onClick.AddListener(() => OnClickUpperLimitRelease((JsonDictionary)m_officeInfo["researches"]["9001"]));
            };
            view.charaUp.gameObject.SetActive(true);
            view.charaUp.SetCharaUpInfo((JsonDictionary)m_officeInfo["researches"]["9001"],m_status);

        }

        private void OnClickUpperLimitRelease(JsonDictionary researchInfo)
        {
            // The selector is made non-interactable before the popup opens so it cannot be pressed
            // again.
            if (m_args.type == "party") view.partyUp.selector.setInteractable(false);
            else if (m_args.type == "chara") view.charaUp.selector.setInteractable(false);

            var arg = new TerritoryUpperLimitReleaseAction.Args(researchInfo);
            // The popup's result is not inspected; any result triggers a fresh building fetch
            // handled by OnRpcTerritoryGetBuilding.
            dispatcher.AddPopupAction<TerritoryUpperLimitReleaseAction>(arg, null, (ActionResult r) =>
            {
                TerritoryGetBuilding();
            }, true);
        }

        private void OnClickCloseButton()
        {
            RemoveSelf();
        }

    }

}
