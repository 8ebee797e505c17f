/*
 * Partial MonoBehaviour holding an inspector-assigned array of room point Transforms.
 */
using UnityEngine;

public partial class mapPoints : MonoBehaviour
{
    public Transform[] roomPoints;
}
