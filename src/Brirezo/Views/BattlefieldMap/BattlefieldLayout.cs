/*
 * Maps unit slots and grid coordinates onto 2D positions through a fixed skewed basis. SlotToGrid
 * turns a side and slot into a grid cell. GridToPosition projects that cell with the basis
 * constants and uses x + z as depth. ToScreenPosition then shifts the result and flips y. Layout
 * chains all three steps.
 */
using UnityEngine;
using Brirezo.Models;

namespace Brirezo.Views.BattlefieldMap {

public class BattlefieldLayout {

    const float BASIS_E1_X =  270f;
    const float BASIS_E1_Y =  -70f;
    const float BASIS_E2_X =  200f;
    const float BASIS_E2_Y =   127f;
    const float BASIS_E3_X =      0f;
    const float BASIS_E3_Y =  -29.5f;

    /// <summary>
    /// Builds a new array on each access, so callers can change it freely.
    /// </summary>
    public static Vector3[] gridVertices {
        get {
            return new Vector3[] {
                new Vector3(0f, 0f, 0f),
                new Vector3(BASIS_E1_X, BASIS_E1_Y, 0f),
                new Vector3(327f, 57f, 0f),
                new Vector3(BASIS_E2_X, BASIS_E2_Y, 0f),
            };
        }
    }

    public static Vector3 Layout (Brirezo.Models.Unit unit)
    {
        return Layout(unit.side, (int)unit.slot, Vector3.zero);
    }

    public static Vector3 Layout (Brirezo.Models.Unit unit, Vector3 offset)
    {
        return Layout(unit.side, (int)unit.slot, offset);
    }

    public static Vector3 Layout (string side, int slot)
    {
        return Layout(side, slot, Vector3.zero);
    }

    public static Vector3 Layout (string side, int slot, Vector3 offset)
    {
        var v = SlotToGrid(side, slot);
        var p = GridToPosition(offset + v);
        return ToScreenPosition(p);
    }

    public static Vector3 SlotToGrid (string side, int slot)
    {
        // Left slot 4 gives (5 - 1·2, 0, 9 + 1·2) = (3, 0, 11). Right slot 4 gives (1 + 2, 0, 3 -
        // 2) = (3, 0, 1). Right slot -1 is fixed at (3, 0, 5).
        return 
            side == "left"
                ? new Vector3((5f - (slot % 3f) * 2f),                         0f,  9f + (Mathf.Floor(slot / 3f)) * 2f)
                : slot == -1
                    ? new Vector3(                3f,                             0f,  5f)
                    : new Vector3((1f + (slot % 3f) * 2f),                        0f,  3f - (Mathf.Floor(slot / 3f)) * 2f);
    }

    public static Vector3 GridToPosition (Vector3 v)
    {
        return GridToPosition(v.x, v.y, v.z);
    }

    public static Vector3 GridToPosition (float x, float y, float z)
    {
        var basisPosition = new Vector3(1056f, 0f, 0f);
        // Grid x steps by (270, -70) and z by (200, 127), while y only lowers the point by 29.5.
        // For example, (1, 0, 1) gives (1526, 57, 2).
        return new Vector3(
            basisPosition.x + x * BASIS_E1_X + z * BASIS_E2_X + y * 0f,
            basisPosition.y + x * BASIS_E1_Y + z * BASIS_E2_Y + y * BASIS_E3_Y, z + x);
    }

    static Vector3 ToScreenPosition (Vector3 v)
    {
        return ToScreenPosition(v.x, v.y, v.z);
    }

    static Vector3 ToScreenPosition (float x, float y, float z) {
        // For example, (1526, 57, 2) becomes (1051, 238, 2).
        return new Vector3(x - 475f, 590f - y - 295f, z);
    }
    
}

}
