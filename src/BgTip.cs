/*
 * Unity component that only holds a serialized sprite renderer reference and has no behaviour of
 * its own.
 */
using UnityEngine;

public class BgTip : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer sp_rend;
}
