/*
 * Runs the rename input popup. It shows the current name, checks the entered name locally, sends
 * it to the inspection service, and then asks the server over RPC whether the name is available.
 * An available result opens ItemRenameConfirmAction. Confirming there closes this popup and raises
 * ConfirmedEvent with the text id from the inspection step. The loading modal opened before the
 * inspection call is closed in both its success and failure callbacks.
 */
using DI = Or.DI;
namespace Brirezo.Views
{
  using System;
  using System.Collections;
  using Or.DI;
  using Or.Serialization;
  using Brirezo.Core;
  using Brirezo.Commands;
  using Brirezo.Net;
  using Brirezo.Services;

  public class ItemRenameInputAction : Core.Action<ItemRenameInputView>
  {
    private string _textId = null;

    public event System.Action<string> ConfirmedEvent = delegate {};

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      // Before a first rename, the nickname is shown with the suffix. Afterwards, the company name
      // is shown without it.
      view.nameSuffix.SetActive(!engine.user.status.isRenamed);
      view.currentName.text = !engine.user.status.isRenamed ? engine.user.status.nickName : engine.user.status.companyName;

      view.closeButton.onClick.AddListener(RemoveSelf);
      view.confirmButton.onClick.AddListener(OnClickConfirm);
      yield break;
    }

    private void OnClickConfirm()
    {
      // The trimmed text is written back to the input, so every later step and the confirm popup
      // use it. An entry of only spaces becomes empty and fails the next check.
      view.newName.text = view.newName.text.Trim();

      if (view.newName.text.Length == 0)
      {
        view.error.text = "会社名を入力してください";
        return;
      }

      if (!DI.Container.Get<InspectionService>().ValidCharacters(view.newName.text))
      {
        view.error.text = "利用できない文字が含まれています。\nもう一度入力してください。";
        return;
      }

      DI.Container.Get<ModalService>().OpenLoading();
      DI.Container.Get<InspectionService>().Call(view.newName.text, OnSucceeded, OnFailed);
    }

    private void OnSucceeded(string textId)
    {
      DI.Container.Get<ModalService>().CloseLoading(false);

      // Kept for OnConfirmed, which passes this id on rather than the name.
      _textId = textId;
      engine.rpc.Call(User.CheckAvailableNickname(view.newName.text, textId), OnCheckedName);
    }

    private void OnCheckedName(JsonObject r)
    {
      var response = (JsonDictionary)r;

      // A null response, or one without an "error" key, counts as available. Otherwise the error
      // value is shown.
      if (response == null || !response.ContainsKey("error"))
      {
        view.error.text = string.Empty;

        //NOTE 会社名
        var args = new ItemRenameConfirmAction.Args(view.newName.text);
          dispatcher.AddPopupAction<ItemRenameConfirmAction>(args, _ =>
        {
          // Subscribed in the add callback, after the confirm popup exists.
          dispatcher.GetAction<ItemRenameConfirmAction>().ConfirmedEvent += OnConfirmed;
        });
      }
      else
      {
        view.error.text = !response.ContainsKey("error") ? "利用できない文字が含まれています。\nもう一度入力してください。" : (string)response["error"];
      }
    }

    private void OnConfirmed()
    {
      RemoveSelf();
      ConfirmedEvent(_textId);
    }

    private void OnFailed()
    {
      DI.Container.Get<ModalService>().CloseLoading(false);

      view.error.text = "会社名に使用できない文字・言葉が使われています";
    }

    private void OnViewAdd()
    {
    }

    private void OnViewRemove()
    {
    }
  }
}
