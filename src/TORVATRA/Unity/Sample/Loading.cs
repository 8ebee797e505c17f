/*
 * Spins its object 10 degrees clockwise about Z every frame.
 */
using UnityEngine;

namespace TORVATRA.Unity.Sample
{
	public class Loading : MonoBehaviour
	{
		void Update()
		{
			this.transform.Rotate(new Vector3(0f, 0f, -10f));
		}
	}
}
