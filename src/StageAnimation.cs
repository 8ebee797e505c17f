/*
 * A MonoBehaviour whose Start and Update methods contain no code.
 */
using UnityEngine;

public class StageAnimation : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
