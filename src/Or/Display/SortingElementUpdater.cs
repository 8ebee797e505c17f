/*
 * Runs the shared sort pass every LateUpdate, in edit mode too.
 */
using Or.Display;
using UnityEngine;

namespace Or.Display
{
	[ExecuteInEditMode]
	public class SortingElementUpdater : MonoBehaviour {
		void LateUpdate()
		{
			SortingElement.SortElements();
		}
	}
}
