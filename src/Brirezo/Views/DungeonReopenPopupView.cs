/*
 * Holds the two answer buttons whose listeners DungeonReopenPopupAction attaches.
 */
using Or.Serialization;

using Or.Serialization;
using Or.UI;
using MimeTia;

using Brirezo;
using Brirezo.Core;
using Brirezo.AS;
using Brirezo.Components;
using Brirezo.Services;

using UnityEngine.UI;
using DG.Tweening;

namespace Brirezo.Views
{
	public class DungeonReopenPopupView : Brirezo.Core.View
	{
		public Button yesButton = null;
		public Button noButton = null;
	}
	
}
