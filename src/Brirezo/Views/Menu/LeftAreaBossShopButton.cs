/*
 * Activates its main object and relays each click on its button as ButtonEvent. Every setButton
 * call adds one more click subscription, so two calls raise the event twice per click.
 */
using System;
using Brirezo.Helpers;
using Brirezo.Services;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace  Brirezo.Views.Menu
{
    public class LeftAreaBossShopButton : MonoBehaviour
    {
	    public GameObject mainObj;
	    public Button bt;
	    
        public event Action ButtonEvent;

        public void setButton()
        {
            this.mainObj.SetActive(true);

	        bt.OnClickAsObservable().Subscribe(_ =>
	        {
		        this.ButtonEvent();
	        });
        }
    }
}
