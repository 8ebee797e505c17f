/*
 * On Start, picks the Image sprite from the configured age requirement: everyone for EVERYONE, and
 * etc for any other value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Brirezo.Core;
using Brirezo.Services;

namespace Brirezo.Components.UI
{
	[RequireComponent(typeof(Image))]
	public class EveryoneImageSelector : MonoBehaviour
	{
		public Sprite everyone;
		public Sprite etc;

		void Start () 
		{
			if(Or.DI.Container.Get<Engine>().config.general.AGE_REQUIREMENTS == Brirezo.Types.AgeRequirements.EVERYONE)
			{
				GetComponent<Image>().sprite = everyone;
			}
			else
			{
				GetComponent<Image>().sprite = etc;
			}
		}
	}
}
