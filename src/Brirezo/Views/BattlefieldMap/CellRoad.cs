/*
 * A road tile component that adds nothing to its Brirezo.AS.Sprite base beyond its own type.
 */
using UnityEngine;
using LWF;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Brirezo.Models;
using Brirezo.Components;
using Or.Display;
using Brirezo.Battle;
using Brirezo.AS;
using Brirezo.Components.UI;
using Brirezo.Services;

namespace Brirezo.Views.BattlefieldMap {
	public class CellRoad : Brirezo.AS.Sprite {
	}
}
