/*
 * Converts battle slots to positions. A slot becomes a point on a grid whose two ground axes are
 * BASIS_E1 and BASIS_E2, that point is projected to screen coordinates, and the depth is x plus z.
 */
using UnityEngine;
using Brirezo.Models;

namespace Brirezo.Components
{
  public class BattleGridLayout
  {
    private const float BASIS_E1_X = 68f;
    private const float BASIS_E1_Y = -18f;
    private const float BASIS_E2_X = -51f;
    private const float BASIS_E2_Y = -32f;
    private const float BASIS_E3_X = 0f;
    private const float BASIS_E3_Y = -29.5f;

    /// <summary>
    /// A new array is built on each read, so callers may modify it.
    /// </summary>
    public static Vector3[] gridVertices
    {
      get
      {
        return new Vector3[]
        {
          new Vector3(0, 0, 0),
          new Vector3(BASIS_E1_X, BASIS_E1_Y, 0),
          new Vector3(18,-50, 0),
          new Vector3(BASIS_E2_X, BASIS_E2_Y, 0),
        };
      }
    }

    public static Vector3 Layout(Models.Unit unit)
    {
      return Layout(unit.side, (int)unit.slot, Vector3.zero);
    }

    public static Vector3 Layout(Models.Unit unit, Vector3 offset)
    {
      return Layout(unit.side, (int)unit.slot, offset);
    }

    public static Vector3 Layout(string side, int slot)
    {
      return Layout(side, slot, Vector3.zero);
    }

    public static Vector3 Layout(string side, int slot, Vector3 offset)
    {
      var point = SlotToGrid(side, slot);
      var pos = GridToPosition(offset + point);
      return ToScreenPosition(pos);
    }

    public static Vector3 SlotToGrid(string side, int slot)
    {
      Vector3 point;

      // Left slots use x = 5 - (slot % 3) * 2 and z = 9 + floor(slot / 3) * 2, so slot 4 gives (3,
      // 0, 11); any other side uses the right-side formula.
      if (side == "left")
      {
        point = new Vector3(5 - (slot % 3) * 2, 0, 9 + Mathf.Floor(slot / 3f) * 2);
      }
      else
      {
        // Slot -1 on the right gets the fixed point (3, 0, 5); otherwise right slot 4 gives (3, 0,
        // 1).
        if (slot == -1)
        {
          point = new Vector3(3, 0, 5);
        }
        else
        {
          point = new Vector3(1 + (slot % 3) * 2, 0, 3 - Mathf.Floor(slot / 3f) * 2);
        }
      }

      return point;
    }

    public static Vector3 GridToPosition(Vector3 v)
    {
      return GridToPosition(v.x, v.y, v.z);
    }

    public static Vector3 GridToPosition(float x, float y, float z)
    {
      // The origin (1040, -304) maps to (565, 599). Grid point (5, 0, 9), which is left slot 0,
      // then gives (446, 221, 14), and Layout turns that into (-29, 74, 14).
      var p = ToScreenPosition(1040F, -304F, 0);
      return new Vector3(p.x + x * BASIS_E1_X + z * BASIS_E2_X + y * BASIS_E3_X,
                         p.y + x * BASIS_E1_Y + z * BASIS_E2_Y + y * BASIS_E3_Y,
                         z + x);
    }

    private static Vector3 ToScreenPosition(Vector3 v)
    {
      return ToScreenPosition(v.x, v.y, v.z);
    }

    private static Vector3 ToScreenPosition(float x, float y, float z)
    {
      // y is flipped as 295 - y.
      return new Vector3(x - 475, 590 - y - 295, z);
    }
  }
}
