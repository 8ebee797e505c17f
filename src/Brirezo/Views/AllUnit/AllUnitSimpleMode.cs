/*
 * Holds inspector references for the simple display mode: the card list, the full character image,
 * the class-up effect and the status icons, with no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Helpers;
using Brirezo.Services;
using Or.Serialization;
using Brirezo.Types;
using Brirezo.Components;
using Brirezo.Commands;
using Or.UI;
using Brirezo.Models;

namespace Brirezo.Views.AllUnit
{
	public class AllUnitSimpleMode : MonoBehaviour
    {
		public CardBoxListSimple cardBoxList;
		public Image     characterFull;
		public LWFPlayer classupEffect;
		public StateImage assingIcon;
		public Image     lockIcon;
		public Image     facilityIcon;
		public Image     eventAssingIcon;
		public Button    allButton;
    }
}
