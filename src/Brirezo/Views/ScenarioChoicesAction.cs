/*
 * Fills the choices view when it loads and passes on the player's pick. One prefab is created for
 * each choice JSON entry, the easy one when difficulty is 0 and the hard one otherwise. Each click
 * forwards that choice's label name through ChoiceEvent.
 */
using System;
using System.Collections;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views
{
  public class ScenarioChoicesAction : Brirezo.Core.Action<BattleChoicesView>
  {
    #region Public Events

    public event Action<string> ChoiceEvent;

    #endregion

    #region Private Functions

    /// <summary>
    /// 演出開始時処理.
    /// </summary>
    /// <returns>The view load.</returns>
    /// <param name="eventData">Event data.</param>
    override protected IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
    {
      // eventData.args must be this Args type, or the cast throws.
      var args = (Args)eventData.args;

      args.choicesJson.ForEach(choiceJson => {
        var prefab = (int)choiceJson["difficulty"] == 0 ? view.choiceEasyPrefab : view.choiceHardPrefab;
        var choice = UnityEngine.Object.Instantiate(prefab);
        choice.Initialize((JsonDictionary)choiceJson);
        choice.ClickEvent += OnClickChoice;
        // Passing false for worldPositionStays keeps the prefab's local layout under choicesUI.
        choice.transform.SetParent(view.choicesUI.transform, false);
      });

      // All choices are created synchronously, so the coroutine ends at once.
      yield break;
    }

    #endregion

    #region Event Listeners

    /// <summary>
    /// 選択肢をクリックした時
    /// </summary>
    void OnClickChoice(Brirezo.Views.Battle.Choice choice) {
      // With no listener, the click is ignored.
      if (ChoiceEvent != null) {
        ChoiceEvent(choice.labelName);
      }
    }

    #endregion

    #region Define Class
    
    /// <summary>アクション引数クラス.</summary>
    public new class Args : Brirezo.Core.ActionArgs
    {
      //// <summary>Param.</summary>
      public readonly JsonCollection choicesJson;
      
      /// <summary>コンストラクタ.</summary>
      public Args(JsonCollection choicesJson) {
        this.choicesJson = choicesJson;
      }
    }

    #endregion
  }
}
