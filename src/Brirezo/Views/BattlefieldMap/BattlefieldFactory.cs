/*
 * Builds the battlefield map's visible objects from model data by instantiating unit, cell, road
 * and route-marker prefabs under the battlefield canvas and placing them with BattlefieldLayout.
 * CreateCells returns a dictionary keyed by cellId, and CreateRoads and CreateNodes both read from
 * that dictionary, so cells must be created first. The static methods build overlay effects from
 * definitions loaded through a BattleResourceLoader. Each result is wrapped in a component on a
 * new GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using Brirezo.Components;
using Brirezo.Models;
using Brirezo.Battle;
using Brirezo.Battlefield;
using Brirezo.AS;

namespace Brirezo.Views.BattlefieldMap {

public class BattlefieldFactory : MonoBehaviour {

    public Brirezo.AS.Sprite battlefieldCanvas;

    public MainUnit   mainUnitPrefab;

    public Brirezo.Components.Unit         unitPrefab;

    public CellRoad         cellRoadPrefab;

    public Cell             cellPrefab;
    public Cell        cellStartPrefab;
    public Cell     cellBossPrefab;
    public Cell  cellBoxGoldPrefab;
    public Cell cellBoxSilverPrefab;
    public Cell cellBoxBronzePrefab;
    public Cell  cellPositivePrefab;
    public Cell  cellNegativePrefab;

    public Transform visualizeRoutePrefab;
    public Transform visualizeRouteArrowPrefab;

    public MainUnit CreateMainUnit (Brirezo.Models.Unit unit)
    {
        var    mainUnit = GameObject.Instantiate(mainUnitPrefab);
        mainUnit.Initialize();
        mainUnit.transform.SetParent(battlefieldCanvas.transform);
        mainUnit.transform.position = BattlefieldLayout.Layout(unit);
        var layer = battlefieldCanvas.gameObject.layer;
        // Gives the whole instantiated hierarchy the canvas layer, not just the root, so every
        // child renders the same way as the canvas.
        System.Array.ForEach(mainUnit.GetComponentsInChildren<Transform>(), i => i.gameObject.layer = layer);
        return    mainUnit;
    }

    public Brirezo.Components.Unit CreateUnit (Brirezo.Models.Unit unit)
    {
        var unit_ = GameObject.Instantiate(unitPrefab);
        unit_.Initialize();
        unit_.transform.SetParent(battlefieldCanvas.transform);
        unit_.transform.position = BattlefieldLayout.Layout(unit);
        var layer = battlefieldCanvas.gameObject.layer;
        System.Array.ForEach(unit_.GetComponentsInChildren<Transform>(), i => i.gameObject.layer = layer);
        return    unit_;
    }

    public Dictionary<int, Cell> CreateCells (Brirezo.Models.Battlefield battlefield)
    {
        var cellUIs = new Dictionary<int, Cell>();
        battlefield.cells.Values.ToList().ForEach(cell =>
        {
            var cellUI = CreateCell(cell, battlefield.cellName);
            // Dictionary.Add throws if two cells share a cellId.
            cellUIs.Add(cell.cellId, cellUI);
        });
        return cellUIs;
    }

    public Cell CreateCell (BattlefieldCell cell, string cellName)
    {
        // Moved cells always keep this plain prefab. A box whose rarity is not "1", "2" or "3"
        // also keeps it, as does any unlisted cell type.
        var cellPrefab = this.cellPrefab;
        if (!cell.moved) {
            switch (cell.cellType) {
            case "next":
            case "finish":
                cellPrefab = cellBossPrefab;
                break;
            case "start":
                cellPrefab = cellStartPrefab;
                break;
            case "box":
                switch (cell.rarity) {
                case "3":
                    cellPrefab = cellBoxGoldPrefab;
                    break;
                case "2":
                    cellPrefab = cellBoxSilverPrefab;
                    break;
                case "1":
                    cellPrefab = cellBoxBronzePrefab;
                    break;
                }
                break;
            case "positive":
                cellPrefab = cellPositivePrefab;
                break;
            case "negative":
                cellPrefab = cellNegativePrefab;
                break;
            }
        }
        // The suffix depends only on cellType, even for moved cells. A moved "finish" cell
        // therefore uses the plain prefab but is still named cellName + "_boss".
        string appendName;
        switch (cell.cellType) {
        case "next":
        case "finish":
            appendName = "_boss";
            break;
        case "start":
            appendName = "_start";
            break;
        default:
            appendName = "_normal";
            break;
        }
        var obj = GameObject.Instantiate(cellPrefab);
        obj.Initialize(cell, cellName + appendName);
        obj.transform.SetParent(battlefieldCanvas.transform);
        // The model's y becomes the grid z, with grid y fixed at 0. For example, cell (1, 0) maps
        // to GridToPosition(1, 0, 0) = (1326, -70, 1).
        obj.calculatedPosition2 = BattlefieldLayout.GridToPosition(new Vector3(cell.x, 0f, cell.y));
        return    obj;
    }

    public void CreateRoads (Brirezo.Models.Battlefield battlefield, Dictionary<int, Cell> cellUIs)
    {
        // Records each processed cell's outgoing ids, so a link that exists in both directions
        // gets only one road.
        var assignedRoad = new Dictionary<int, int[]>();
        battlefield.cells.Values.ToList().ForEach(cell =>
        {
            var cellId = cell.cellId;
            var targetCell = cellUIs[cellId];
            System.Array.ForEach(cell.nextCellIds, nextId =>
            {
                // With A→B and B→A, processing A first draws the A→B road. When B is processed, A
                // is already recorded with B in its list, so the road is skipped.
                if (!assignedRoad.ContainsKey(nextId) || !System.Array.Exists(assignedRoad[nextId], i => i == cellId)) {
                    // Throws KeyNotFoundException if a next id has no created cell.
                    var nextCell = cellUIs[nextId];
                    // The road sits at the origin cell's centre and is turned to point at the next
                    // cell.
                    var road = CreateRoad(targetCell);
                    road.transform.rotation
                        = GetLookRotation(targetCell.transform, nextCell.transform);
                }
            });
            assignedRoad.Add(cellId, cell.nextCellIds);
        });
    }

    public CellRoad CreateRoad (Cell cellUI)
    {
        var road = GameObject.Instantiate(cellRoadPrefab);
        road.transform.SetParent(cellUI.transform);
        road.transform.localPosition = Vector3.zero;
        return road;
    }

    /// <summary>
    /// Only the x and y of the difference matter, and the result is a rotation about z. For
    /// example, b directly above a gives v = (0, 1), an angle of 90°; b to the left gives 180°.
    /// </summary>
    public static Quaternion GetLookRotation (Transform a, Transform b) {
        var v = b.transform.position - a.transform.position;
        var angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
        return Quaternion.AngleAxis(angle, Vector3.forward);
    }

    public Transform CreateVisualizeRoute (Cell cellUI)
    {
        var route = GameObject.Instantiate(visualizeRoutePrefab);
        route.SetParent(cellUI.transform);
        // A fixed offset in the cell's local space, raised 19 units on y.
        route.localPosition = new Vector3(0.0f, 19f, 0.0f);
        return route;
    }

    public Transform CreateVisualizeRouteArrow (Cell cellUI)
    {
        var arrow = GameObject.Instantiate(visualizeRouteArrowPrefab);
        arrow.SetParent(cellUI.transform);
        arrow.localPosition = new Vector3(-36f, 160f, 0.0f);
        return arrow;
    }

    /// <summary>
    /// Nodes come out in the dictionary's key enumeration order. Each node carries the cell's
    /// current world position, so cells should already be placed.
    /// </summary>
    public Node[] CreateNodes (Dictionary<int, Cell> cells)
    {
        var nodes = new List<Node>();
        foreach (var cellId in cells.Keys) {
            var cell         = cells[cellId];
            var cost         = 0;
            switch (cell.model.cellType) {
            case "next":
            case "finish":
                // Boss cells ("next" or "finish") cost 100; every other type costs 0.
                cost         = 100;
                break;
            }
            nodes.Add(new Node(cell.model.cellId, cell.model.nextCellIds, cell.transform.position, cost));
        }
        return nodes.ToArray();
    }

    // load effects

    public static EffectWrapper CreateEffect (BattleResourceLoader resources, string type, Transform parent, string blendMode = "normal")
    {
        // Looks up the definition for type in the "bad_states" domain and instantiates it. It is
        // then centred on parent and wrapped.
        var raw = resources.domains.GetDefinition("bad_states", type, string.Empty).Instantiate(false, "Overlay", null, string.Empty);
        var _ = raw.transform;
        _.SetParent(parent);
        _.localPosition = Vector2.zero;
        raw.blendMode = blendMode;
        var effect = new Effect(raw);
        return CreateEffectWrapper(effect);
    }

    /// <summary>
    /// Builds one clip per decimal digit under a new panel. value must be non-negative: a negative
    /// number's string starts with '-', which int.Parse rejects.
    /// </summary>
    public static NumberEffectWrapper CreateNumberEffect (BattleResourceLoader resources, string type, int value, Transform parent)
    {
        var effects     = new List<MovieClip>();
        var definitions = resources.domains.GetDefinition("damage", type, string.Empty);
        var panel       = new GameObject().AddComponent<Brirezo.AS.Sprite>();
        panel.transform.SetParent(parent);
        panel.transform.localPosition = Vector2.zero;
        var offset = 19.5f;
        var numberString = value.ToString();
        // Start x for the row of digits. For 42 the length is 2, so toLeft = -19.5 and the digits
        // sit at x = -19.5 and 0.
        var toLeft = -offset * numberString.Length * 0.5f;
        for (var i = 0; i < numberString.Length; i++) {
            var effect = definitions.Instantiate(false, "BattleOverlay", movie =>
            {
                // The clip is hidden and stopped as soon as it is instantiated.
                movie.SetVisible(false);
                movie.Stop();
            }, string.Empty);
            effect.GotoAndStop(1);
            var frame = int.Parse(numberString[i].ToString());
            // The handler removes itself on its first render, so the digit frame is set once.
            // Digit d goes to frame d + 1, for example 7 to frame 8.
            effect.player.lwf._root.AddEventHandler("render", movie =>
            {
                movie.lwf._root.ClearEventHandler("render");
                var num = movie.lwf.SearchMovieInstance("num");
                if (num != null) {
                    num.GotoAndStop(frame + 1);
                }
            });
            if (type == "protectDamage" || type == "protectContinuous") {
                effect.scale = 0.8f;
            }
            effect.transform.SetParent(panel.transform);
            // z = 10 - i gives each later digit a smaller z than the one before.
            effect.transform.localPosition = new Vector3(offset * i + toLeft, 0f, 10 - i);
            effects.Add(effect);
        }
        var effect_ = new NumberEffect(effects.ToArray(), type, panel);
        return CreateNumberEffectWrapper(effect_);
    }

    private static EffectWrapper CreateEffectWrapper (Effect effect)
    {
        // Each call creates a new GameObject named "Effect".
        var    wrapper = new GameObject("Effect").AddComponent<EffectWrapper>();
        wrapper.Initialize(effect);
        return wrapper;
    }

    private static NumberEffectWrapper CreateNumberEffectWrapper (NumberEffect effect)
    {
        // Each call creates a new GameObject named "NumberEffect".
        var    wrapper = new GameObject("NumberEffect").AddComponent<NumberEffectWrapper>();
        wrapper.Initialize(effect);
        return wrapper;
    }

}

}
