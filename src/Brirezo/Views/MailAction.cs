/*
 * Lists mailbox subjects: on view load it asks the server to update the mailbox, then fetches up
 * to MAX_SUBJECTS subjects from offset 0 and builds one row per subject. Each row opens
 * MailDetailAction with its mail id. When that popup signals confirmation, the list is fetched
 * again behind the loading overlay and OnGlobalGetMail is broadcast. OnGetSubjects is the only
 * rebuild path: it destroys all tracked rows, adds the new ones, switches the empty message and
 * closes the overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Views.Mail;
using Or.DI;
using Or.Serialization;
using UniRx;
using UnityEngine;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Models;

namespace Brirezo.Views
{
	public class MailAction : Brirezo.Core.Action<MailView>
	{
		/// <summary>
		/// Page size for GetSubjects. The request always starts at offset 0, so only the first page
		/// is ever asked for.
		/// </summary>
		private const int MAX_SUBJECTS = 100;
		/// <summary>
		/// Tracks the rows made here, so CleanupMailItems destroys exactly these. Its count also
		/// decides the empty state.
		/// </summary>
		private List<GameObject> _mailItems = new List<GameObject>();

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			//Viewが読み込まれた時点で、サーバから最新の情報を受け取る。
			//サーバから受け取った情報を炊いて、メールリストのアイテムを作成＞配置する。

			var response = engine.rpc.ObtainResponse();
			// Update runs before GetSubjects. Both share one response object, so only the subjects
			// result is read afterwards.
			yield return engine.rpc.CallWait(MailBox.Update(), response);
			yield return engine.rpc.CallWait(MailBox.GetSubjects(MAX_SUBJECTS, 0), response);

			OnGetSubjects(response.result);
		}

		private void CleanupMailItems()
		{
			// Destroy is deferred to the end of the frame, so the list can be cleared at once and
			// new rows can be added in the same frame.
			_mailItems.ForEach(item => GameObject.Destroy(item));
			_mailItems.Clear();
		}

		private void EntryMailItems(JsonCollection subjects)
		{
			foreach (JsonObject subject in subjects)
			{
				EntryMailItem(subject);
			}
		}

		private void EntryMailItem(JsonObject subject)
		{
			var item = MakeMailItem(subject);

			_mailItems.Add(item);
		}

		//-----------------------------------------------------------------------------------------------
		//メールを渡すとそのメールの内容でアイテムを作成し、返す
		//-----------------------------------------------------------------------------------------------
		private GameObject MakeMailItem(JsonObject subject)
		{
			// Parented with worldPositionStays false, so the prefab keeps its local layout inside
			// the container.
			var item = MonoBehaviour.Instantiate(view.MailItem);
			item.transform.SetParent(view.items.transform, false);
			// mail_id must be an int in the JSON. The row keeps it for the detail popup.
			item.GetComponent<MailItem>().mailId = (int)subject["mail_id"];
			item.GetComponent<MailItem>().title.text = (string)subject["subject"];

			// A row whose expire_date equals the literal checked in HasMailExpireDate keeps the
			// prefab's period text.
			if (HasMailExpireDate(subject))
			{
				item.GetComponent<MailItem>().period.text = GetExpireDate(subject);
			}

			// The lambda captures this row's GameObject, so each button opens its own mail.
			item.GetComponent<MailItem>().confirmButton.onClick.AddListener(() =>
			{
				OnConfirmButtonClick(item);
			});

			return item;
		}

		private bool HasMailExpireDate(JsonObject subject)
		{
			// An exact string compare: only a value equal to the literal returns false, and any
			// other text, even in a different format, returns true.
			return (string)subject["expire_date"] != "9999-12-31 00:00:00";
		}

		private string GetExpireDate(JsonObject subject)
		{
			// For a value shaped YYYY-MM-DD hh:mm:ss, splitting on '-' gives the year, the month
			// and "DD hh:mm:ss". Splitting that last part on spaces gives the day and the time, so
			// the result is year年month月day日, a line break, then the time.
			var raw = subject["expire_date"].ToString().Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
			var raw2 = raw[2].Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

			return raw[0] + "年" + raw[1] + "月" + raw2[0] + "日\n" + raw2[1];
		}

		//-----------------------------------------------------------------------------------------------
		//メールアイテムが押された際に呼出。
		//-----------------------------------------------------------------------------------------------
		private void OnConfirmButtonClick(GameObject item)
		{
			// The callback subscribes UpdateMailList on the MailDetailAction returned by
			// GetAction, so confirming a mail refreshes this list.
			dispatcher.AddPopupAction<MailDetailAction>(
				new MailDetailAction.Args(item.GetComponent<MailItem>().mailId),
				(Brirezo.Core.Action _) =>
				{
					dispatcher.GetAction<MailDetailAction>().ConfirmedEvent += UpdateMailList;
				}
			);
		}

		//-----------------------------------------------------------------------------------------------
		//メールを最新情報に更新する
		//-----------------------------------------------------------------------------------------------
		private void UpdateMailList()
		{
			// The overlay is closed in OnGetSubjects when the reply arrives.
			Container.Get<ModalService>().OpenLoading();

			engine.rpc.Call(MailBox.GetSubjects(MAX_SUBJECTS, 0), OnGetSubjects);
			// The broadcast goes out as soon as the call is sent, without waiting for the new
			// subjects.
			dispatcher.BroadcastEvent("OnGlobalGetMail");

		}

		//-----------------------------------------------------------------------------------------------
		//アイテムのビルド成功
		//-----------------------------------------------------------------------------------------------
		private void OnGetSubjects(JsonObject result)
		{
			// Old rows are removed before new ones are added, so repeated refreshes do not stack
			// duplicate rows.
			CleanupMailItems();
			EntryMailItems((JsonCollection)result);

			//メール一覧を取りに行ったので、Emptyかどうかを確認し、状態メッセージ表示コンポネントの表示切替を行う
			SelectMailItemsView();

			Container.Get<ModalService>().CloseLoading();
		}

		//-----------------------------------------------------------------------------------------------
		// Itemの有無で状態メッセージの表示を切り替える。
		//-----------------------------------------------------------------------------------------------
		private void SelectMailItemsView()
		{
			// With zero rows, the empty message shows and the container hides. With any rows, it
			// is the other way round.
			bool forEmpty = _mailItems.Count == 0;

			view.emptyMessage.SetActive(forEmpty);
			view.items.SetActive(!forEmpty);
		}

		//-----------------------------------------------------------------------------------------------
		//Viewがもらえた際に呼ばれる
		//-----------------------------------------------------------------------------------------------
		private void OnViewAdd()
		{
			// The close button removes this action, and this subscription is made when the view is
			// added.
			view.closeButton.OnClickAsObservable().Subscribe(
				_ => RemoveSelf()
			);
		}

		//-----------------------------------------------------------------------------------------------
		//Viewを捨てる際に呼ばれる。
		//-----------------------------------------------------------------------------------------------
		private void OnViewRemove()
		{

		}
	}
}
