/*
 * Drives the save-data selection screen. On load it first waits for two popup actions, one for the
 * guest account and one for the save list, and only then reads engine.user.savedata. If that list
 * is missing or empty it reports a network failure and wires nothing. Otherwise it binds a button
 * to each save, preselects the save in use, and keeps the chosen type in m_selectedType, which
 * OnChange passes to the confirmation popup.
 */
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Views;
using Or.DI;
using Or.Serialization;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniRx;

namespace Brirezo.Views
{
    public class RegistrationAction : Action<RegistrationView>
    {
        private Types.SavedataType m_selectedType = Types.SavedataType.TORVATRA;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // Must finish before the next line, because the save list is filled in by the popups
            // started in LoadSavedata.
            yield return StartCoroutine(LoadSavedata());
            JsonCollection collection = engine.user.savedata;
            // A null or empty list ends the load with a network error, which also guarantees that
            // First() further down has an entry to return.
            if (collection == null || collection.Count <= 0)
            {
                engine.error.NetworkFailed();
            }
            else
            {
                view.headerCancelButton.OnClickAsObservable().Subscribe(_ => OnCancel());
                view.changeButton.OnClickAsObservable().Subscribe(_ => OnChange());
                view.cancelButton.OnClickAsObservable().Subscribe(_ => OnCancel());

                bool exitsDmmd = collection.Any(i => (int)i["savedata_type"] == (int)Types.SavedataType.TORVATRA);
                // The link button appears only on the guest platform and only while no save of the
                // TORVATRA type exists.
                bool torvatraLinkage = engine.config.general.IS_GUEST_PLATFORM && !exitsDmmd;

                view.torvatraSavedataButton.SetButtonType(RegistrationView.SavedataButtonType.DISABLE);
                view.torvatraLinkageButton.gameObject.SetActive(torvatraLinkage);

                view.torvatraLinkageButton.OnClickAsObservable().Subscribe(_ => OnTorvatraLinkage());

                // Binds each save entry to its own click handler, so each button selects the entry
                // it was created for.
                System.Func<JsonObject, System.Action<UniRx.Unit>> createCallback = json => x => OnSelect(json);

                foreach (JsonObject json in collection)
                {
                    // Button slots are indexed by savedata_type minus one, so type 1 uses slot 0.
                    // Every type in the list needs a matching slot.
                    view.savedataButtons[(int)json["savedata_type"] - 1].unselect.OnClickAsObservable().Subscribe(createCallback(json));
                }

                // Prefers the save flagged is_using and falls back to the first entry when none is
                // flagged.
                JsonObject saveData = engine.user.savedata.Find(i => (bool)i["is_using"]);
                if (saveData == null)
                {
                    saveData = engine.user.savedata.First();
                }

                Types.SavedataType type = (Types.SavedataType)(int)saveData["savedata_type"];
                Select(type);
                SetTitle(type);
            }
        }

        private void SetTitle(Types.SavedataType type)
        {
            view.nowFileName.text = Types.SavedataName.GetName(type);
        }

        /// <summary>
        /// Resets every listed save's button to UNSELECT, then marks the chosen one SELECT. For
        /// example, if type 2 is in use and the user picks 2, the change button is disabled and the
        /// in-use marker shows. Picking 3 enables the change button and hides the marker on slot 3.
        /// </summary>
        private void Select(Types.SavedataType type)
        {
            RegistrationView.SavedataButton button = view.savedataButtons[(int)type - 1];

            var usingData = engine.user.savedata.Find(i => (bool)i["is_using"]);

            foreach (var data in engine.user.savedata)
            {
                view.savedataButtons[(int)data["savedata_type"] - 1].SetButtonType(RegistrationView.SavedataButtonType.UNSELECT);
            }

            button.SetButtonType(RegistrationView.SavedataButtonType.SELECT);
            m_selectedType = type;
            view.changeButton.interactable = (usingData == null || (usingData != null && ((int)type != (int)usingData["savedata_type"])));
            button.selected.gameObject.SetActive(usingData != null && ((int)type == (int)usingData["savedata_type"]));
        }

        /// <summary>
        /// Runs the two popup actions strictly one after the other. Each loop polls once per frame
        /// until that popup's completion callback sets isDone, and the flag is reset between the
        /// two.
        /// </summary>
        private IEnumerator LoadSavedata()
        {
            bool isDone = false;
            dispatcher.AddPopupAction<RegistrationGuestAccountAction>(null, null, _ =>
            {
                isDone = true;
            });
            while (!isDone) yield return null;
            isDone = false;

            dispatcher.AddPopupAction<RegistrationGetSavedataAction>(null, null, _ =>
            {
                isDone = true;
            });
            while (!isDone) yield return null;
        }

        private void OnChange()
        {
            RegistrationDataSelectAction.Args args = new RegistrationDataSelectAction.Args(m_selectedType);
            dispatcher.AddPopupAction<RegistrationDataSelectAction>(args);
        }

        private void OnCancel()
        {
            RemoveSelf();
        }

        private void OnTorvatraLinkage()
        {
            //** 連携確認ポップアップ
            dispatcher.AddPopupAction<RegistrationLinkageAction>();
        }

        private void OnSelect(JsonObject savedata)
        {
            Select((Types.SavedataType)(int)savedata["savedata_type"]);
        }
    }
}
