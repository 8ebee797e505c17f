/*
 * Shows the detail popup for one battlefield area. On load it sets up the button effect and the
 * leader model, then fetches the area's levels from the server by chapter and fills the level
 * selector, boss icons, recommended level and enemy count. Picking a level writes it to user
 * settings and redraws the details. Enter checks the storage limits first, then opens
 * BattlefieldEnterConfirmAction; when that confirms, this popup closes and raises EnterEvent with
 * the selected level's row. SetupView must run only after _levels is loaded, because every level
 * lookup reads it.
 */
namespace Brirezo.Views
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Brirezo.Core;
    using Brirezo.Commands;
    using Brirezo.Components;
    using Brirezo.Helpers;
    using Brirezo.Models;
    using Brirezo.Services;
    using Or;
    using Or.DI;
    using Or.Serialization;
    using UniLinq;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class BattlefieldAreaDetailAction : Core.Action<BattlefieldAreaDetailView>
    {
        public class Args : ActionArgs
        {
            public bool canEnter;
            public int roundCount;
            /// <summary>
            /// Area row from the areas list; "chapter_id" selects which levels are fetched, and
            /// "area_id" picks the area name image.
            /// </summary>
            public JsonDictionary area;
            public Card leader;
            public Dictionary<string, PaletteImageTexture> modelTextures;

            public Args(bool canEnter, int roundCount, JsonDictionary area, Card leader, Dictionary<string, PaletteImageTexture> modelTextures) {
                this.canEnter = canEnter;
                this.roundCount = roundCount;
                this.area = area;
                this.leader = leader;
                this.modelTextures = modelTextures;
            }
        }

        private Args _args;
        private UserSettingsService _userSettings;
        private JsonCollection _levels;
        public event System.Action<JsonDictionary> EnterEvent;

        /// <summary>
        /// The leader is set up before the server call, and SetupView waits for it, since
        /// GetMaxLevel and SetDetail both read _levels.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
            _args = eventData.args as Args;

            view.buttonPlayer.Load("lwf/sp_button_eft.lwfdata/sp_button_eft");
            view.buttonPlayer.AttachMovie("button5_eft_mc");
            view.buttonPlayer.currentMovie.GotoAndPlay(1);

            _userSettings = Container.Get<UserSettingsService>();
            SetupLeaderUnit();

            RpcService.Response response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Commands.Battlefield.GetLevels((int)_args.area["chapter_id"]), response);
            _levels = (JsonCollection)response.result;

            SetupView();
        }

        private void SetupLeaderUnit() {
            view.unit.Initialize(_args.leader, _args.modelTextures);
            view.unit.Play("idle");
        }

        private void SetupView() {
            view.closeButton.onClick.AddListener(RemoveSelf);
            view.roundCount.number = _args.roundCount;
            // The maximum is the highest unlocked level, so the selector never offers a locked one
            // above it.
            view.areaLevelSelector.maxLevel = GetMaxLevel();
            view.areaLevelSelector.selectedLevel = GetCurrentLevel();
            view.areaName.selectedKey = (string)_args.area["area_id"];
            // The selector reports the level as a string, and int.Parse throws if it is not
            // numeric.
            view.areaLevelSelector.ChangedEvent += (a) => { OnChangedLevel(int.Parse(a)); };
            view.enterButton.interactable = _args.canEnter;
            // The button effect is shown only when entry is allowed, matching the enter button's
            // state.
            if (_args.canEnter) { view.buttonPlayer.gameObject.SetActive(true); }
            else { view.buttonPlayer.gameObject.SetActive(false); }
            view.enterButton.onClick.AddListener(OnClickEnter);
            // The first detail is drawn directly, not through OnChangedLevel, so opening the popup
            // does not rewrite the stored difficulty.
            SetDetail(view.areaLevelSelector.selectedLevel);
        }

        /// <summary>
        /// The setting holds the last chosen level minus one (see OnChangedLevel), and 0 means the
        /// max. With a max of 5: stored 2 gives min(3, 5) = 3, stored 6 gives min(7, 5) = 5, and
        /// stored 0 gives 5.
        /// </summary>
        private Int32 GetCurrentLevel() {
            Int32 max = GetMaxLevel();
            Int32 level = _userSettings.battlefieldDifficulty;
            if (level == 0) { return max; }
            return Math.Min(level + 1, max);
        }

        private Int32 GetMaxLevel() {
            // Max throws on an empty sequence, so at least one level must be unlocked.
            return _levels.Where(a => !(Boolean)a["locked"]).Select(a => (Int32)a["level"]).Max();
        }

        private void OnChangedLevel(Int32 level) {
            // Stored one lower than the level; GetCurrentLevel adds the 1 back.
            _userSettings.battlefieldDifficulty = level - 1;
            SetDetail(level);
        }

        private void SetDetail(Int32 level) {
            // First throws if no row has this level.
            JsonDictionary row = (JsonDictionary)_levels.First(a => (Int32)a["level"] == level);
            SetBossIcons((JsonCollection)row["cards"]);
            view.level.number = (Int32)row["recommend_level"];
            view.maxBattleCount.number = (Int32)row["enemy_count"];
        }

        private void SetBossIcons(JsonCollection cards) {
            // One icon is loaded per boss card, so bossIcons needs at least cards.Count slots.
            // Slots past the count keep what they showed before.
            for (Int32 i = 0; i < cards.Count; i++) {
                view.bossIcons[i].Load(ImageHelper.GetCharaIconPath((Int32)cards[i]["card_id"]));
            }
        }

        /// <summary>
        /// The card box limit is checked before the item and equipment boxes. Each failure shows
        /// its own error popup and stops entry.
        /// </summary>
        private void OnClickEnter() {
            if (engine.user.status.isOverCardBox) {
                dispatcher.AddPopupAction<UnitLimitErrorPopupAction>();
                return;
            }

            if (IsOverItemOrEquipmentBox()) {
                dispatcher.AddPopupAction<ItemBoxLimitErrorPopupAction>();
                return;
            }

            JsonObject level = _levels.First(a => (Int32)a["level"] == view.areaLevelSelector.selectedLevel);

            BattlefieldEnterConfirmAction.Args args = new BattlefieldEnterConfirmAction.Args((JsonDictionary)level);
            // The subscription waits for the added callback, because GetAction needs the popup
            // instance to exist.
            dispatcher.AddPopupAction<BattlefieldEnterConfirmAction>(args, (OnAddedActionDelegate)((_) => {
                dispatcher.GetAction<BattlefieldEnterConfirmAction>().ConfirmedEvent += OnEnterConfirmed;
            }));
        }

        private Boolean IsOverItemOrEquipmentBox() {
            return engine.user.status.isOverItemBox ||
                    engine.user.status.isOverWeaponBox ||
                    engine.user.status.isOverArmorBox ||
                    engine.user.status.isOverAccessoryBox ||
                    engine.user.status.isOverCostumeBox ||
                    engine.user.status.isOverRuneBox ||
                    engine.user.status.isOverExpanderBox;
        }

        private void OnEnterConfirmed() {
            // The popup is removed first. The level row is looked up and the event raised only
            // when something is subscribed.
            RemoveSelf(null);
            if (EnterEvent != null) {
                JsonObject level = _levels.First(a => (Int32)a["level"] == view.areaLevelSelector.selectedLevel);
                EnterEvent.Invoke((JsonDictionary)level);
            }
        }

        private void OnViewAdd() {
        }

        private void OnViewRemove() {
        }
    }
}
