/*
 * Parses one map cell: its id, type, grid position and neighbouring cell ids, plus optional
 * entries. When their keys are absent, moved defaults to false, enemyIndex to -1 and rarity to an
 * empty string, so -1 marks a cell without enemy_index.
 */
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Queries;
using Or.Serialization;

namespace Brirezo.Models
{
    public class BattlefieldCell : Model
    {
        public int cellId        { get; private set; }
        public string cellType   { get; private set; }
        public int[] nextCellIds { get; private set; }
        public int x             { get; private set; }
        public int y             { get; private set; }
        /// <summary>
        /// A public field, unlike the other members, so this flag can be changed after parsing.
        /// </summary>
        public bool moved;
        public int enemyIndex    { get; private set; }
        public string rarity     { get; private set; }

        public BattlefieldCell(JsonDictionary raw) : base(raw)
        {
        }

        protected override void Initialize(JsonDictionary raw)
        {
            cellId      = (int)raw["cell_id"];
            cellType    = (string)raw["cell_type"];
            // Each entry of next_cell_ids is cast to int and collected into an array in the order
            // it was given.
            nextCellIds = ((JsonCollection)raw["next_cell_ids"]).ConvertAll(i => (int)i).ToArray();
            cellId      = (int)raw["cell_id"];
            x           = (int)raw["x"];
            y           = (int)raw["y"];
            moved       = raw.ContainsKey("moved") ? (bool)raw["moved"] : false;
            enemyIndex  = !raw.ContainsKey("enemy_index") ? -1 : (int)raw["enemy_index"];
            rarity      = !raw.ContainsKey("rarity") ? string.Empty : (string)raw["rarity"];
        }
    }
}
