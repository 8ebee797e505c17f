using Or.Serialization;

using Or.Serialization;
using Or.UI;
using MimeTia;

using Brirezo;
using Brirezo.Core;
using Brirezo.UI;
using Brirezo.DB;
using Brirezo.AS;
using Brirezo.Systems;
using Brirezo.Components;
using Brirezo.Services;
using Brirezo.Overlays;
using Brirezo.Character;

using UnityEngine.UI;
using Brirezo.UI.Animations;
using DG.Tweening;

namespace Brirezo.Views
{
	/// <summary>
	/// Yes and no buttons of the resume prompt; the action wires both and disables them after a
	/// choice.
	/// </summary>
	public class DungeonReopenPopupView : View
	{
		public Button yesButton = null;
		public Button noButton = null;
	}
	
}
