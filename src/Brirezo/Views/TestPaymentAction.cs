/*
 * Drives a test screen for purchases. The item panel stays hidden until a product message arrives;
 * that message is split into items of key/value pairs, and each title is written to an item label.
 * Item buttons then print the stored pairs, and error and success messages are shown as received.
 */
namespace Brirezo.Views
{
	using UnityEngine;
	using UnityEngine.Events;
	using System.Collections;
	using System.Collections.Generic;
	using Brirezo.Core;
	
	public class TestPaymentAction : Action<TestPaymentView>
	{
		static UnityAction eny;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			view.items.SetActive (false);

			yield break;
		}

		void OnViewMoved ()
		{
			SetListener ();
		}

		void SetListener ()
		{
			view.button.onClick.AddListener (() => {
				
			});

			for(int i =0; i < view.itemButtons.Length; i ++)
			{
				// Copies the index for each iteration so every listener keeps its own value
				// instead of the loop's final i.
				var p = i;
				view.itemButtons[p].onClick.AddListener(() =>
				{
					OnClickItemButton(p);
				});
			}
		}

		List<Dictionary<string,string>> m_itemList = new List<Dictionary<string, string>>();

		/// <summary>
		/// Shows only the word "Error" when the message contains it. Otherwise it splits on
		/// brackets and braces and skips the bare commas between objects, so [{title:A,price:1}]
		/// gives one dictionary holding title A and price 1.
		/// </summary>
		public void ReciveProductItems(string message)
		{
			if (message.IndexOf ("Error") >= 0)
			{
				view.message.text = "Error";
				return;
			}
			view.items.SetActive (true);
			string[] items =
				message.Split (new string[]{ "[", "{", "]", "}" }, System.StringSplitOptions.RemoveEmptyEntries);
			int n = 0;
			for (int i = 0; i < items.Length; i++) {
				if (items [i].Trim () == ",")
					continue;
				var d = new Dictionary<string,string> ();
				string[] value =
					items [i].Split (new string[]{ "," }, System.StringSplitOptions.RemoveEmptyEntries);
				foreach(string s in value)
				{
					string[] txt =s.Split (new string[]{ ":" }, System.StringSplitOptions.RemoveEmptyEntries);
					if (txt [0] == "title") {
						view.itemNames[n].text = txt[1];
					} 
					d.Add (txt [0], txt [1]);
				}
				
				m_itemList.Add (d);
				// Counts the parsed items so the nth item label receives the nth title.
				n++;
			}
		}
		
		void OnClickItemButton(int index)
		{
			// Starts with the clicked index, then appends the pairs of every stored item, not only
			// the clicked one.
			view.message.text = index.ToString ();
			foreach (var d in m_itemList) {
				foreach(var s in d)
				{
					view.message.text = view.message.text + "\n" + s.Key + "-" + s.Value;
				}
			}
		}

		public void BuyError(string message)
		{
			view.message.text =message;
		}

		public void BuyTrue(string message)
		{
			view.message.text =message;
		}

	}
}
