/*
 * MonoBehaviour whose Start and Update are empty, so it adds no behaviour.
 */
using UnityEngine;
using Or.Serialization;

public class Event17022401_Positions : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
