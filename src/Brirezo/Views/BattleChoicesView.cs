/*
 * Holds the container and the easy and hard prefabs that BattleChoicesAction fills it with.
 */
using Brirezo.Core;
using Brirezo.Battle;
using Brirezo.Views.Battle;
using UnityEngine;

namespace Brirezo.Views
{
	public class BattleChoicesView : Brirezo.Core.View
	{
		public RectTransform choicesUI;
		public Choice choiceEasyPrefab;
		public Choice choiceHardPrefab;
	}
}
