using UnityEngine;

/// <summary>
/// Transforms marking each room's position on the map.
/// </summary>
public class mapPoints : MonoBehaviour
{
    public Transform[] roomPoints;
}
