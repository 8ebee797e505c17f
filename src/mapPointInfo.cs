/*
 * Holds a map point's room style and icon offset, set in the inspector.
 */
using UnityEngine;

public class mapPointInfo : MonoBehaviour {

	public int	roomStyle;

	public Vector2 IconOffsetPosition;



	public mapPointInfo(){
	}

}
