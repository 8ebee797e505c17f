/*
 * Grid of cells built from a prefab. Layout places layoutCount copies at the right-side slot
 * positions from BattleGridLayout, shifted by basePoint in grid units. Start hooks every child
 * BattleGridCell so that pointer enter, exit and up are re-raised as the cell's index.
 */
namespace Brirezo.Components
{
  /// <summary>
  /// グリッド表示
  /// </summary>
  public class BattleGrid : PrefabLayout
  {
    public enum ChildAlignment
    {
      UpperLeft,
      UpperRight,
      LowerLeft,
      LowerRight
    }
    public ChildAlignment childAlignment;
    public UnityEngine.Vector3 basePoint = UnityEngine.Vector3.zero;
    public event System.Action<int> PointerEnterEvent = (_) => { };
    public event System.Action<int> PointerExitEvent = (_) => { };
    public event System.Action<int> PointerUpEvent = (_) => { };
    BattleGridCell[] m_cells;
    public BattleGridCell[] cells { get { return m_cells; } }

    public override void Layout()
    {
      Clear();
      for (int i = 0; i < layoutCount; i++)
      {
        var childObj = InnerInstantiateObject(prefab);

          // Every cell uses the "right" side, with slot i.
          childObj.transform.position = BattleGridLayout.Layout("right", i, basePoint);
      }
    }

    void Start()
    {
      // A cell's index is its place in this array; cells added after Start are not hooked.
      m_cells = GetComponentsInChildren<BattleGridCell>();
      System.Array.ForEach(m_cells, cell =>
      {
        cell.PointerEnterEvent += (c) => OnPointerEnter(c);
        cell.PointerExitEvent += (c) => OnPointerExit(c);
        cell.PointerUpEvent += (c) => OnPointerUp(c);
      });
    }

    void OnPointerEnter(BattleGridCell cell)
    {
      // IndexOf gives -1 for a cell not collected in Start.
      PointerEnterEvent(System.Array.IndexOf(m_cells, cell));
    }

    void OnPointerExit(BattleGridCell cell)
    {
      PointerExitEvent(System.Array.IndexOf(m_cells, cell));
    }

    void OnPointerUp(BattleGridCell cell)
    {
      PointerUpEvent(System.Array.IndexOf(m_cells, cell));
    }
  }
}
