/*
 * Shows quest choices. For each entry in Args.choicesJson, it instantiates the easy prefab when
 * difficulty is 0 and the hard prefab otherwise, and places it under choicesUI. Any click is
 * forwarded as ChoiceEvent with that choice's labelName. BattleAction listens for that event and
 * removes this action.
 */
using System;
using System.Collections;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Battle;
using Brirezo.Views.Battle;
using UnityEngine;

namespace Brirezo.Views
{
	public class BattleChoicesAction : Brirezo.Core.Action<BattleChoicesView>
	{
		public class Args : ActionArgs
		{
			public readonly Or.Serialization.JsonCollection choicesJson;

			public Args(Or.Serialization.JsonCollection choicesJson)
			{
				this.choicesJson = choicesJson;
			}
		}

		public event System.Action<string> ChoiceEvent;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			var args = (eventData.args as Args);
			args.choicesJson.ForEach(delegate (Or.Serialization.JsonObject choiceJson) {
				
				Choice prefab;
				if ((int)choiceJson["difficulty"] == 0)
				{
					prefab = view.choiceEasyPrefab;
				}
				else
				{
					prefab = view.choiceHardPrefab;
				}
				var choice = UnityEngine.Object.Instantiate<Choice>(prefab);
				choice.Initialize((Or.Serialization.JsonDictionary)choiceJson);
				choice.ClickEvent += OnClickChoice;
				// Passing false as the second argument keeps the prefab's local layout under the
				// UI parent.
				choice.transform.SetParent(view.choicesUI.transform, false);
			});
			yield break;
		}

		void OnClickChoice(Choice choice)
		{
			if (ChoiceEvent != null)
			{
				ChoiceEvent(choice.labelName);
			}
		}
	}
}
