/*
 * An empty view type for the result screen that BattlefieldResultAction drives.
 */
using UnityEngine;
using Brirezo.Core;
using Brirezo.AS;
using Brirezo.Views.BattlefieldResult;
using Brirezo.Components.BattleResult;

namespace Brirezo.Views {
	
	public class BattlefieldResultView : Brirezo.Core.View {
	}
}
