/*
 * Handles entry of a guest name. On confirm, the text is checked locally, then sent to the
 * inspection service, then checked by the server for availability, and a confirmation popup opens
 * only if all three pass. The inspection returns a text id, which travels with the name into the
 * availability RPC and the confirmation popup. Errors appear in the view's invalid-name label.
 * When the popup closes, this view is removed only if the user now has a common name.
 */
using System.Text.RegularExpressions;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using UniRx;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class RegistrationNameAction : Core.Action<RegistrationNameView>
	{
		private string m_guestName;
		private string m_textId;

		private void OnViewAdd()
		{
			view.header.rightButton.OnClickAsObservable().Subscribe( _ => { OnCancel(); } );
			view.cancelButton.OnClickAsObservable().Subscribe( _ => { OnCancel(); } );
			view.confirmButton.OnClickAsObservable().Subscribe( _ => { OnConfirm(); } );

			// Starts with the error label hidden, because SetError(null) deactivates it.
			SetError( null );
		}

		private void OnCancel()
		{
			RemoveSelf();
		}

		private void OnConfirm()
		{
			m_guestName = view.nameField.text;
			// Cleared so a text id from an earlier attempt is never sent with a new name.
			m_textId = null;

			if( PrecheckGuestName( m_guestName ) )
			{
				Inspection();
				return;
			}
			else
			{
				SetError( string.IsNullOrEmpty( m_guestName ) ? "文字が入力されていません。" : "利用できない文字が含まれています。\nもう一度入力してください。" );
				return;
			}
		}

		/// <summary>ネームチェック処理</summary>
		private bool PrecheckGuestName( string guestName )
		{
			// 文字数チェック
			if ( string.IsNullOrEmpty(guestName) )
			{
				return false;
			}

			// 文字数チェック
			if( 12 < guestName.Length )
			{
				return false;
			}

			// 除外文字チェック
			InspectionService inspectionService = Container.Get<InspectionService>() as InspectionService;
			if( ! inspectionService.ValidCharacters( guestName ) )
			{
				return false;
			}

			// 先頭または末尾に空白が含ませないようにする
			string trimmedString = Regex.Replace( guestName, @"^[\s　]+|[\s　]+$", string.Empty );
			// The regex strips leading and trailing whitespace, including full-width spaces. Any
			// difference means the name had such spaces, e.g. " abc" fails.
			if( guestName != trimmedString )
			{
				return false;
			}

			return true;
		}

		/// <summary>ネームの不審チェック</summary>
		private void Inspection()
		{
			//ローディング開始
			ModalService modalService = Container.Get<ModalService>() as ModalService;
			modalService.OpenLoading();

			InspectionService inspectionService = Container.Get<InspectionService>() as InspectionService;
			inspectionService.Call( m_guestName, OnInspectionSuccess, OnInspectionError );
		}

		//不審チェックのhttp処理完了
		private void OnInspectionSuccess( string textId )
		{
			ModalService modalService = Container.Get<ModalService>() as ModalService;
			modalService.CloseLoading( false );

			m_textId = textId;
			CheckGuestName();
		}

		private void OnInspectionError()
		{
			ModalService modalService = Container.Get<ModalService>() as ModalService;
			// On inspection failure only the loading overlay closes, so the user can confirm
			// again.
			modalService.CloseLoading( false );
		}

		private void CheckGuestName()
		{
			engine.rpc.Call( User.CheckAvailableNickname (m_guestName, m_textId), OnCheckGuestName );
		}

		private void OnCheckGuestName( JsonObject checkResult )
		{
			JsonDictionary resultDict = (JsonDictionary)checkResult;
			// A null result, or one without an "error" key, counts as available; otherwise the
			// server's error text is shown.
			if (resultDict == null || !resultDict.ContainsKey("error"))
			{
				SetError(null);
				ConfirmGuestName();
			}
			else
			{
				SetError((string)resultDict["error"]);
			}
		}

		private void ConfirmGuestName()
		{
			RegistrationNameConfirmationAction.Args args = new RegistrationNameConfirmationAction.Args( m_guestName, m_textId );
			dispatcher.AddPopupAction<RegistrationNameConfirmationAction>(
				args
				, null
				, (result) => { if( !string.IsNullOrEmpty( engine.user.status.commonName ) ) RemoveSelf(); }
				, true );
		}

		private void SetError( string message )
		{
			view.invalidName.text = message;
			view.invalidName.gameObject.SetActive( !string.IsNullOrEmpty(message) );
		}
	}
}
