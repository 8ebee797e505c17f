using UnityEngine;

/// <summary>
/// Feedlinetext_child.
/// </summary>
public class feedlinetext_child : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
