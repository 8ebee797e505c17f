/*
 * Confirmation popup for switching to the save type given in Args. It shows that save's name,
 * level, last play time and world, with a default for each empty field. Confirm sends the switch
 * request under a loading overlay, logs the user out and moves to the title action.
 */
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Views;
using Or.DI;
using Or.Serialization;
using System.Collections;
using UniRx;

namespace Brirezo.Views
{
    public class RegistrationDataSelectAction : Action<RegistrationDataSelectView>
    {
        public class Args : ActionArgs
        {
            public Types.SavedataType savedataType;
            public Args(Types.SavedataType savedataType)
            {
                this.savedataType = savedataType;
            }
        }

        private Types.SavedataType m_savedataType;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            Args args = eventData.args as Args;
            // The found entry is read below without a null check, so the type passed in Args must
            // exist in engine.user.savedata.
            JsonObject savedata = engine.user.savedata.Find(i => (int)args.savedataType == (int)i["savedata_type"]);
            m_savedataType = args.savedataType;
            view.savedataName.text = string.Format("「{0}」", Types.SavedataName.GetName(args.savedataType));
            // Empty or missing values show the default: no name shows 未設定 and an empty level shows
            // 1.
            view.userName.text = GetText((string)savedata["name"], "未設定");
            view.userLv.text = GetText((string)savedata["level"], "1");
            view.lastPlay.text = GetText((string)savedata["last_update_at"], "なし");
            view.worldName.text = GetText((string)savedata["world_name"], "未設定");
            view.closeButton.OnClickAsObservable().Subscribe(_ => OnClose());
            view.cancelButton.OnClickAsObservable().Subscribe(_ => OnClose());
            view.confirmButton.OnClickAsObservable().Subscribe(_ => OnConfirm());
            yield break;
        }

        private void OnClose()
        {
            RemoveSelf();
        }

        private void OnConfirm()
        {
            StartCoroutine(RequestSetSavedata());
        }

        /// <summary>
        /// The loading overlay covers only the request. Logout and the move to the title happen
        /// after it closes, in that order.
        /// </summary>
        private IEnumerator RequestSetSavedata()
        {
            Container.Get<ModalService>().OpenLoading();
            UserService.Response response = engine.user.ObtainResponse();
            yield return engine.user.SetSavedata(m_savedataType, response);
            Container.Get<ModalService>().CloseLoading();
            engine.user.Logout();
            dispatcher.MoveAction<TitleAction>();
        }

        /// <summary>
        /// Returns text unless it is null or empty. For example, GetText("", "なし") gives なし.
        /// </summary>
        private string GetText(string text, string defaultText)
        {
            return !string.IsNullOrEmpty(text) ? text : defaultText;
        }
    }
}
