using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no behaviour of its own.
/// </summary>
public class Event16122801feedlinetext_child : MonoBehaviour {
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{

		
	}
}
