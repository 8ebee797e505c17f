/*
 * Popup that links the guest account to a TORVATRA login. Confirm starts the TorvatraService login
 * with success, failure and cancel callbacks. On success it sends the linkage request under a
 * loading overlay and reads the result: OK goes to the title, a result without savedata shows an
 * error alert, and otherwise an overwrite confirmation opens. Deciding to overwrite stores the
 * guest credentials found in the returned saves and shows a completion popup; cancelling returns
 * to the title.
 */
using DG.Tweening;
using Brirezo.Core;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniRx;

namespace Brirezo.Views
{
    public class RegistrationLinkageAction : Action<RegistrationLinkageView>
    {
        private void OnViewAdd()
        {
            view.closeButton.OnClickAsObservable().Subscribe(_ => OnClose());
            view.cancelButton.OnClickAsObservable().Subscribe(_ => OnClose());
            view.confirmationButton.OnClickAsObservable().Subscribe(_ => OnConfirm());
        }

        private void OnClose()
        {
            RemoveSelf();
        }

        private void OnConfirm()
        {
            Container.Get<TorvatraService>().Login(OnLoginSuccess, OnLoginFailure, OnLoginCancel);
        }

        /// <summary>
        /// The login service delivers the platform id as an object, and it is cast to string here.
        /// </summary>
        private void OnLoginSuccess(object platformId)
        {
            StartCoroutine(SetGuestLinkage((string)platformId));
        }

        private void OnLoginFailure()
        {
            Container.Get<ErrorService>().NetworkFailed();
        }

        /// <summary>
        /// A cancelled login does nothing, so this popup stays open for another try.
        /// </summary>
        private void OnLoginCancel()
        {
        }

        private UserServiceRequester requester { get; set; }

        private IEnumerator SetGuestLinkage(string platformId)
        {
            Container.Get<ModalService>().OpenLoading();

            // Waits one second with the loading overlay already shown, before the request is sent.
            UnityEngine.WaitForSeconds wait = new UnityEngine.WaitForSeconds(1f);
            yield return wait;

            // The response object is created before the request and its result is read only after
            // the request completes.
            UserService.Response response = engine.user.ObtainResponse();
            yield return engine.user.SetGuestLinkage(response);
            Container.Get<ModalService>().CloseLoading();
            //連携成功時
            JsonDictionary result = (JsonDictionary)response.result;
            // Success needs a non-null result dictionary whose "result" entry is exactly "OK".
            // Anything else falls through to the savedata checks.
            if (result != null && result.ContainsKey("result") && "OK" == (string)result["result"])
            {
                dispatcher.MoveAction<TitleAction>();
            }
            else
            {
                //連携失敗、savedata取得失敗
                if (result == null || !result.ContainsKey("savedata"))
                {
                    GuestLinkageError();
                }
                else
                { //上書き確認
                    RegistrationOverWriteConfirmAction.Args args = new RegistrationOverWriteConfirmAction.Args();
                    // The handlers are attached in the callback that receives the created popup.
                    // Each captures result, so the overwrite step uses the save list from this
                    // same response.
                    dispatcher.AddPopupAction<RegistrationOverWriteConfirmAction>(args, (a) =>
                    {
                        //上書き画面
                        RegistrationOverWriteConfirmAction action = a as RegistrationOverWriteConfirmAction;
                        action.OnDecide += () =>
                        {
                            OverWriteGuestData((JsonCollection)result["savedata"]);
                        };
                        action.OnCancel += () =>
                        {
                            dispatcher.MoveAction<TitleAction>();
                        };
                    });
                }
            }
        }

        /// <summary>
        /// Collects platform_id, platform_type_id and secure_token from the GUEST-type entries of
        /// the save list. When all three are non-empty, it saves the guest account and shows the
        /// completion popup; otherwise it shows the linkage error.
        /// </summary>
        private void OverWriteGuestData(JsonCollection save)
        {
            JsonCollection savedata = save;
            string userId = string.Empty;
            string platformId = string.Empty;
            string platformTypeId = string.Empty;

            if (savedata == null)
            {
                GuestLinkageError();
                return;
            }

            //セーブデータからユーザーIDを抽出
            List<JsonDictionary> savedatalist = new List<JsonDictionary>();
            savedatalist = savedata.Select(a => (JsonDictionary)a).ToList();

            // Every entry is checked, so if more than one GUEST entry has a key, the later entry's
            // value is the one kept.
            foreach (JsonDictionary data in savedatalist)
            {
                JsonDictionary guestLinkage = null; ;
                guestLinkage = data;

                if ((int)guestLinkage["savedata_type"] == (int)Types.SavedataType.GUEST)
                {
                    if (guestLinkage.ContainsKey("platform_id"))
                        platformId = (string)guestLinkage["platform_id"];

                    if (guestLinkage.ContainsKey("platform_type_id"))
                        platformTypeId = (string)guestLinkage["platform_type_id"];

                    if (guestLinkage.ContainsKey("secure_token"))
                        userId = (string)guestLinkage["secure_token"];
                }
            }

            // platformTypeId has to be present for this check to pass, but only platformId and the
            // secure token are handed to SaveGuestAccount.
            if (platformId != string.Empty && userId != string.Empty && platformTypeId != string.Empty)
            {
                UserService userService = Container.Get<UserService>();
                userService.SaveGuestAccount(platformId, userId);

                RegistrationOverWriteCompleteAction.Args args = new RegistrationOverWriteCompleteAction.Args();

                dispatcher.AddPopupAction<RegistrationOverWriteCompleteAction>(args, (a) =>
                {
                    //上書き完了画面へ移行
                    RegistrationOverWriteCompleteAction action = a as RegistrationOverWriteCompleteAction;
                    action.OnDecide += () =>
                    {
                        dispatcher.MoveAction<TitleAction>();
                    };
                });
            }
            else
            {
                GuestLinkageError();
                return;
            }
        }

        private void GuestLinkageError()
        {
            // Shows an error alert whose callback moves to the title action, so every failure path
            // leaves this screen.
            Container.Get<ModalService>().OpenAlert("エラー", "データ連携に失敗しました。", () => { dispatcher.MoveAction<TitleAction>(); }, true, 0.8f);
        }
    }
}
