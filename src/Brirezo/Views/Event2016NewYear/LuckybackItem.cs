/*
 * Relays clicks on an item's detail and buy buttons to subscribers. Initialize stores the item's
 * JSON and subscribes to both buttons, and each click then raises DetailEvent or OrderEvent with
 * that stored item.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Core;
using Brirezo.Services;
using Or.Serialization;

namespace Brirezo.Views.Event2016NewYear
{
	public class LuckybackItem : MonoBehaviour
	{
		public Button detailButton;
		public Button buyButton;

		public JsonDictionary _item {get; private set;}
		
		private System.Action<JsonDictionary> _OrderEvent;
		public event System.Action<JsonDictionary> OrderEvent
		{
			add {_OrderEvent += value;}
			remove {_OrderEvent -= value;}
		}

		private System.Action<JsonDictionary> _DetailEvent;
		public event System.Action<JsonDictionary> DetailEvent
		{
			add {_DetailEvent += value;}
			remove {_DetailEvent -= value;}
		}
		
		public Coroutine Initialize(JsonDictionary item)
		{
			_item = item;
			// Each call adds another pair of subscriptions and disposes none of the earlier ones,
			// so after a second call one click raises the event twice.
			detailButton.OnClickAsObservable().Subscribe(_=>{ OnClickDetailButton();});
			buyButton.OnClickAsObservable().Subscribe(_=>{ OnClickOrder();});
			return null;
		}

		void OnClickOrder()
		{
			if(_OrderEvent != null)
			{
				_OrderEvent(_item);
			}
		}
		
		void OnClickDetailButton()
		{
			if(_DetailEvent != null)
			{
				_DetailEvent(_item);
			}
		}
	}
}
