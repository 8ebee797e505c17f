/*
 * Opens one mail: it fetches the body with MailBox.Open and shows it with <br /> tags turned into
 * line breaks. It then deletes the mail and updates the mailbox on the server before wiring the
 * buttons. Both buttons raise ConfirmedEvent and then remove the popup.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Views.Mail;
using Or.DI;
using Or.Serialization;
using UniRx;
using UnityEngine;

namespace Brirezo.Views
{
	public class MailDetailAction : Action<MailDetailView>
	{
		public event System.Action ConfirmedEvent;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{

			Args args = eventData.args as Args;

			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(MailBox.Open(args.mailId), response);
			string content = (string)response.result["mail_text"];
			// Only the exact <br /> form is replaced. Other tags stay in the text as written.
			view.content.text = content.Replace("<br />", "\n");

			//改良前の場合は、まずMail情報を受け取ってから、本文を受け取ることで、
			//未読（unread）と既読（read）にステータスを切り替えるんだけど、simple版では即削除処理をさせる仕方で（＝明示的にはreadにしない）対立させて、スマートにした。
			yield return engine.rpc.CallWait(MailBox.Delete(args.mailId), response);

			//未読となるMail数を更新するサーバ処理を送る。
			yield return engine.rpc.CallWait(MailBox.Update(), response);

			view.closeButton.onClick.AddListener(OnClose);
			view.confirmButton.onClick.AddListener(OnClose);
		}

		private void OnClose()
		{
			// Subscribers, such as the mail list refresh, run before the popup is removed.
			ConfirmedEvent();
			RemoveSelf();
		}


		private void OnViewAdd()
		{

		}

		private void OnViewRemove()
		{

		}

		public class Args : ActionArgs
		{
			public int mailId;

			public Args(int mailId)
			{
				this.mailId = mailId;
			}
		}
	}
}
