/*
 * Holds the scene references the transmigration animation action drives: the canvas the unit is
 * parented to, the background, the board, the chat UI, four LWF effect objects and the unit
 * prefab.
 */
using UnityEngine;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.Battle;
using Brirezo.Components.UI;
using Brirezo.Views.Transmigration;

namespace Brirezo.Views
{
	public class TransmigrateAnimationView : Brirezo.Core.View
	{
		public GameObject battleCanvas;
		public BackgroundImage background;
		public TransmigrateBoard transmigrationBoard;
		public ChatUIGroup chatUI;
		public UILWFObject transmigrationFirstOverMC;
		public UILWFObject transmigrationFirstCircleMC;
		public UILWFObject transmigrationParticleMC;
		public UILWFObject transmigrationTextMC;
		public Unit unitPrefab;
	}
}
