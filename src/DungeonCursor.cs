using UnityEngine;

/// <summary>
/// Empty placeholder component with no behaviour yet.
/// </summary>
public class DungeonCursor : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
