/*
 * Shows a confirmation popup before entering a battlefield level. On load it requests the
 * battlefield deck, attaches the button effect, shows the level's "level_name" and wires the
 * buttons. Enter closes the popup and then raises ConfirmedEvent, which
 * BattlefieldAreaDetailAction subscribes to in order to start entry.
 */
namespace Brirezo.Views
{
    using System;
    using System.Collections;
    using Brirezo.Core;
    using Brirezo.Commands;
    using Brirezo.Services;
    using Or.Serialization;
    using UnityEngine;
    using UnityEngine.Events;
    using Brirezo.Components;
    using Brirezo.Helpers;
    using UnityEngine.UI;

    public class BattlefieldEnterConfirmAction : Core.Action<BattlefieldEnterConfirmView>
    {
        public class Args : ActionArgs
        {
            public JsonDictionary level;

            public Args(JsonDictionary level) {
                this.level = level;
            }
        }

        public event System.Action ConfirmedEvent;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
            Args args = eventData.args as Args;

            RpcService.Response response = engine.rpc.ObtainResponse();

            // The deck result is not read here. The buttons are wired only after this call
            // finishes, so they do nothing until it returns.
            yield return engine.rpc.CallWait(Commands.Deck.Get(DeckMode.DECK_BATTLE_FIELD), response);

            view.player.Load("lwf/sp_button_eft.lwfdata/sp_button_eft");
            view.player.AttachMovie("button5_eft_mc");

            view.levelName.text = (String)args.level["level_name"];
            view.enterButton.onClick.AddListener(OnClickEnter);
            view.closeButton.onClick.AddListener(RemoveSelf);
        }

        private void OnClickEnter() {
            // The popup is removed before listeners run, so their handlers see it already closing.
            RemoveSelf(null);
            if (ConfirmedEvent != null) { ConfirmedEvent.Invoke(); }
        }

        private void OnViewAdd() {
            // This relies on AttachMovie in OnViewLoad having set currentMovie before the view is
            // added.
            view.player.currentMovie.GotoAndPlay(1);
        }

        private void OnViewRemove() {
        }
    }
}
