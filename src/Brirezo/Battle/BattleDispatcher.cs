/*
 * Forwards named battle events to handler methods on the same GameObject, using the constants
 * below as the method names to call.
 */
using System.Collections;
using UnityEngine;
using Brirezo;

namespace Brirezo.Battle
{
	public class BattleDispatcher : MonoBehaviour
	{
		public const string EVENT_BATTLE_WIN = "OnBattleWin";

		public const string EVENT_BATTLE_LOSE = "OnBattleLose";

		public const string EVENT_BATTLE_FINISH = "OnBattleFinish";

		public const string EVENT_BATTLE_SHOW_CHOICES = "OnBattleShowChoices";

		public const string EVENT_BATTLE_QUEST_CLEAR = "OnBattleQuestClear";

		public const string EVENT_BATTLE_SHOW_DECK_SELECTOR = "OnBattleShowDeckSelector";

		public const string EVENT_BATTLE_GIVEUP = "OnBattleGiveup";

		public const string EVENT_BATTLE_UPDATE_POWER = "OnBattleUpdatePower";

		public const string EVENT_BATTLE_CHANGE_TACTICS = "OnBattleChangeTactics";

		public BattleDispatcher()
		{
		}

		public void Dispatch(string eventName, Hashtable args = null)
		{
			// Unity's SendMessage calls the method with exactly this name on every MonoBehaviour
			// attached to this GameObject and passes args as its one parameter; with the default
			// options, an event that has no receiver is logged as an error.
			SendMessage(eventName, args);
		}
	}
}
