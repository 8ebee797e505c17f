/*
 * Runs a Valentine event screen with a kettle animation, a long-press bar and fuel requests.
 * OnViewLoad first waits for GetData, which stores the response in m_data and applies it through
 * LoadViewData, then wires the press, max, navigation and kettle controls. LoadAddFuel and
 * LoadAddMaxFuel each replace m_data with the server response and apply it again. m_pressed blocks
 * a second request until the first one finishes. The data is fetched again when the app resumes
 * from pause.
 */
using System;
using UnityEngine;
using System.Collections;
using Or;
using Brirezo.Services;
using Brirezo.Commands;
using Or.Serialization;
using Brirezo.Core;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Components.UI;
using LWF;
using Brirezo.Views.Event2016Valentine;
using UniRx;
using DI = Or.DI;


namespace Brirezo.Views
{
    public class Event2016ValentineAction : Brirezo.Core.Action<Event2016ValentineView>
    {
	    /// <summary>
	    /// Holds the latest server response dictionary. Most methods below read it, so GetData must
	    /// set it before they run.
	    /// </summary>
	    private JsonDictionary m_data;
	    /// <summary>
	    /// Stays true while a fuel request or a reload is pending; the press and max handlers
	    /// return early while it is set.
	    /// </summary>
	    private bool m_pressed;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// The wiring waits for the data because the kettle state below reads time_left_sec
			// from m_data.
			yield return StartCoroutine(GetData());
			#region COMPONENT

			view.press.onLongPressDelegate = (cacaoCount) => {OnLongPressButton(cacaoCount);};
			view.press.bar.onPressButtonInteractable = () => {view.press.pressButton.interactable = true; view.maxButton.interactable = true; view.press.pressButton.GetComponent<ImageSelector>().selectedKey = "on"; view.maxButton.GetComponent<ImageSelector>().selectedKey = "on";};
			view.press.bar.onBarValueMinDelegate = () => {StartCoroutine(ChangeKettleStopAnimation());};
			// Both kettle movies are attached and playing, and only their visibility decides which
			// one is seen: the moving one while time_left_sec is above zero, the stopped one
			// otherwise.
			view.kettleMovePlayer.AttachMovie("move", null);
			view.kettleStopPlayer.AttachMovie("stop", null);
			view.kettleMovePlayer.currentMovie.Play();
			view.kettleStopPlayer.currentMovie.Play();
			if((int)m_data["time_left_sec"] > 0)
			{
				view.kettleMovePlayer.gameObject.SetActive(true);
				view.kettleStopPlayer.gameObject.SetActive(false);
			}
			else
			{
				view.kettleMovePlayer.gameObject.SetActive(false);
				view.kettleStopPlayer.gameObject.SetActive(true);

			}

			// バックボタン
			view.header.closeButton.OnClickAsObservable() .Subscribe(_ =>
			{
				dispatcher.MoveAction<MypageAction>();
			});

			// ホームボタン
			view.header.homeButton.OnClickAsObservable() .Subscribe(_ =>
			{
				dispatcher.MoveAction<MypageAction>();
			});

			// マックスボタン
			view.maxButton.OnClickAsObservable() .Subscribe(_ =>
			{
				OnClickMaxButton();
			});

			// 説明
			view.howtoButton.OnClickAsObservable() .Subscribe(_ =>
			{
				dispatcher.AddPopupAction<Event2016ValentineHowToAction>();
			});

			// クエスト
			view.questButton.OnClickAsObservable() .Subscribe(_ =>
			{
				// The quest mode and tab go into user settings before the move, so they are
				// already set when QuestAction starts.
				engine.userSettings.lastQuestMode = "quest";
				engine.userSettings.currentQuestTab = "special";
				dispatcher.MoveAction<QuestAction>();
			});

			//テリトリー
			view.territoryButton.OnClickAsObservable() .Subscribe(_ =>
			{
				dispatcher.MoveAction<TerritoryAction>();
			});

			view.tradeButton.OnClickAsObservable() .Subscribe(_ =>
			{
				dispatcher.MoveAction<Event2016ValentineTradeAction>();
			});
			#endregion
			yield break;
		}
	    
	    private IEnumerator GetData()
	    {
		    var response = engine.rpc.ObtainResponse();
		    yield return engine.rpc.CallWait(Event16012901.Get(), response);
		    // The whole response dictionary replaces m_data, and then LoadViewData applies it to
		    // the view.
		    m_data = response.result.dictionary;

		    yield return StartCoroutine(LoadViewData());
			yield break;
	    }

	    private IEnumerator ChangeKettleStopAnimation()
	    {
			// Shows the stopped kettle whatever time_left_sec is; it runs when the press bar
			// reaches its minimum.
			DI.Container.Get<ModalService>().OpenLoading();
		    view.kettleStopPlayer.gameObject.SetActive(true);
		    view.kettleMovePlayer.gameObject.SetActive(false);
			DI.Container.Get<ModalService>().CloseLoading();		    
		    yield break;
	    }

	    private IEnumerator ChangeKettleAnimation()
	    {
			DI.Container.Get<ModalService>().OpenLoading();
		    if((int)m_data["time_left_sec"] > 0)
		    {
			    view.kettleMovePlayer.gameObject.SetActive(true);
			    view.kettleStopPlayer.gameObject.SetActive(false);
		    }
		    else
		    {
			    view.kettleMovePlayer.gameObject.SetActive(false);
			    view.kettleStopPlayer.gameObject.SetActive(true);
			    
		    }
			DI.Container.Get<ModalService>().CloseLoading();		    
		    yield break;
	    }

	    private IEnumerator LoadViewData()
	    {
		    // Disables both buttons when supply_count minus time_left_sec is below add_time. For
		    // example, supply_count 100, time_left_sec 80 and add_time 30 give 20 < 30, so the
		    // buttons turn off, while time_left_sec 60 gives 40 and leaves them on.
		    if((int)m_data["supply_count"] - (int)m_data["time_left_sec"] < (int)m_data["add_time"])
		    {
			    view.press.pressButton.interactable = false;
			    view.press.pressButton.GetComponent<ImageSelector>().selectedKey = "off";
				view.maxButton.gameObject.GetComponent<ImageSelector>().selectedKey = "off";
			    view.maxButton.interactable = false;
		    }
		    else
		    {
			    view.press.pressButton.interactable = true;
			    view.maxButton.interactable = true;
				view.press.pressButton.GetComponent<ImageSelector>().selectedKey = "on";
				view.maxButton.gameObject.GetComponent<ImageSelector>().selectedKey = "on";

		    }

		    // This check runs after the one above and can only turn the buttons off, so an empty
		    // cacao quantity wins over the supply check. The quantity is parsed from its string
		    // form.
		    if(int.Parse(m_data["cacao_data"].dictionary["quantity"].ToString()) <= 0)
		    {
				view.press.pressButton.interactable = false;
				view.press.pressButton.GetComponent<ImageSelector>().selectedKey = "off";
				view.maxButton.gameObject.GetComponent<ImageSelector>().selectedKey = "off";
		        view.maxButton.interactable = false;
		    }

		    view.press.SetData(m_data);
		    view.choco.SetChocoData(m_data);
		    view.barImage.selectedKey = m_data["supply_color_type"].ToString();
		    view.productLevel.text = m_data["product_level"].ToString();
		    view.supplyLevel.text = m_data["supply_level"].ToString();
		    yield return StartCoroutine(ChangeKettleAnimation());
		    yield break;
	    }

	    private void OnLongPressButton(int cacaoCount)
	    {
		    if(m_pressed)
		    {
			    return;
		    }
			// The flag is set before the coroutine starts, so further long presses during the
			// request are ignored.
			m_pressed = true;
		    view.choco.OnIsCountFalse();
		    // ニンゲン補給時は送信しない感じで（JSで連打させない対応）
		    if(cacaoCount == 0)
		    {
			    // In that case LoadData refetches all event data, and LoadData clears m_pressed at
			    // its start.
			    StartCoroutine(LoadData());
		    }
		    else
		    {
		    	StartCoroutine(LoadAddFuel(cacaoCount));
		    }
	    }

	    private IEnumerator LoadAddFuel(int cacaoCount)
	    {
			DI.Container.Get<ModalService>().OpenLoading();
		    var response = engine.rpc.ObtainResponse();
		    yield return engine.rpc.CallWait(Event16012901.AddFuel(cacaoCount), response);
		    m_data = response.result.dictionary;
		    yield return StartCoroutine(ChangeKettleAnimation());
		    yield return StartCoroutine(LoadViewData());
		    // m_pressed clears only after the response has been applied, so a new press cannot
		    // start before the view shows the new data.
		    m_pressed = false;
			DI.Container.Get<ModalService>().CloseLoading();		    
		    yield break;
	    }

	    private void OnClickMaxButton()
	    {
		    if(m_pressed)
		    {
			    return;
		    }
			m_pressed = true;
		    view.choco.OnIsCountFalse();

		    StartCoroutine(LoadAddMaxFuel());
	    }

	    private IEnumerator LoadAddMaxFuel()
	    {
			DI.Container.Get<ModalService>().OpenLoading();
		    var response = engine.rpc.ObtainResponse();
		    yield return engine.rpc.CallWait(Event16012901.AddMaxFuel(), response);
		    m_data = response.result.dictionary;
		    yield return StartCoroutine(ChangeKettleAnimation());
		    yield return StartCoroutine(LoadViewData());
		    m_pressed = false;
			DI.Container.Get<ModalService>().CloseLoading();			    
		    yield break;
	    }

	    private void OnViewAdd()
	    {
		    // On first access the how-to popup opens, and only after it closes is the first-cacao
		    // popup added, and only if the response carries a non-null add_item.
		    if((bool)m_data["first_access"])
		    {
			    dispatcher.AddPopupAction<Event2016ValentineHowToAction>(null, null, _ =>
			    {
				    if(m_data.ContainsKey("add_item") && m_data["add_item"] != null)
				    {
					    dispatcher.AddPopupAction<Event2016ValentineFirstGetCacaoAction>(new Event2016ValentineFirstGetCacaoAction.Args(m_data["add_item"].dictionary));
				    }
			    });
			}

			// The territory button stays disabled, with its off image, until the user's territory
			// is opened.
			if(!engine.user.status.isTerritoryOpened)
			{
				view.territoryButton.gameObject.GetComponent<ImageSelector>().selectedKey = "off";
				view.territoryButton.interactable = false;
			}
			else
			{
				view.territoryButton.gameObject.GetComponent<ImageSelector>().selectedKey = "on";
				view.territoryButton.interactable = true;
			}
		}
	    
	    private IEnumerator LoadData()
	    {
		    // Clears m_pressed before the refetch, which is what ends the zero-count press path in
		    // OnLongPressButton.
		    m_pressed = false;
			DI.Container.Get<ModalService>().OpenLoading();
		    yield return StartCoroutine(GetData());
			DI.Container.Get<ModalService>().CloseLoading();
	    }

	    private void OnApplicationPause(bool pauseStatus)
	    {
		    Debug.Log(pauseStatus);
		    // Unity calls this with false when the app resumes, and the data is then fetched again
		    // so the kettle and counters reflect the server's current values.
		    if(!pauseStatus)
		    {
		        StartCoroutine(LoadData());
		    }
	    }
    }
}
