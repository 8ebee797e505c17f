/*
 * Builds the state of a map battle from JSON: stage and background names, remaining rounds, deck
 * and current cell, lists of buff and debuff names, the main unit, the enemy units and the map's
 * cells. Enemies are keyed by their position in enemy_list, and cells by their own cell_id. The
 * direction vector decides which side the field faces.
 */
using System.Collections.Generic;

using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Queries;
using Or.Serialization;

namespace Brirezo.Models
{
	public class Battlefield : Model {
		
		public string          stageName        { get; private set; }
		public string          areaName         { get; private set; }
		public string          background       { get; private set; }
		public string          battleBackground { get; private set; }
		public string          cellName         { get; private set; }
		public int             roundRemain; // バトル終了までのコマンド回数
		public int             deckIndex; // 主人公たちの編成番号
		// 移動可能なマス
		public List<int>       moveTargetCellIds;
		// 現在のマス番号
		public int             currentCellId    = -1;

		// バフデバフリスト
		public List<string>    buffs        { get; private set; }
		public List<string>    debuffs      { get; private set; }

		// 主人公
		public Unit            mainUnit     { get; private set; }

		// マス
		public Dictionary< int, BattlefieldCell > cells {
			get; private set;
		}
		
		// 敵ユニット
		// KeyはマスのenemyIndexとぴったりあるように注意
		public Dictionary< int, Unit > enemys {
			get; private set;
		}

		/// <summary>
		/// Only the sign of y matters to side: a positive y means right, and zero or a negative y
		/// means left.
		/// </summary>
		public UnityEngine.Vector3 direction = new UnityEngine.Vector3( 0f, 1f, 0f );

		public string side {
			get {
				return direction.y > 0f ? "right" : "left";
			}
		}

		public Battlefield(JsonDictionary raw) : base(raw) {
		}
		
		protected override void Initialize(JsonDictionary raw) {

			// The lists are created new on each Initialize before being filled, so they hold no
			// entries from earlier data.
			moveTargetCellIds = new List<int>();
			buffs = new List<string>();
			debuffs = new List<string>();
			
			stageName        = (string)raw["stage_name"];
			areaName         = (string)raw["area_name"];
			background       = (string)raw["background"];
			battleBackground = (string)raw["battle_background"];
			cellName         = (string)raw["cell_name"];
			roundRemain      = (int)raw["round_remain"];
			deckIndex        = (int)raw["deck_index"];
			// Overwrites the field's default of -1, so current_cell_id must be present.
			currentCellId    = (int)raw["current_cell_id"];

			var buffsJson = (JsonCollection)raw["buffs"];
			buffsJson.ForEach(i => { buffs.Add(i.ToString()); });
			var debuffsJson = (JsonCollection)raw["debuffs"];
			debuffsJson.ForEach(i => { debuffs.Add(i.ToString()); });

			SetMainUnit( (JsonDictionary)raw["chara"] );

			enemys = new Dictionary< int, Unit >();
			var enemysJson = (JsonCollection)raw["enemy_list"];
			// Keys run 0, 1, 2… in enemy_list order.
			for ( int i = 0; i < enemysJson.Count; i++ ) {
				var unit = new Unit( (JsonDictionary)enemysJson[ i ] );
				enemys.Add( i, unit );
			}

			var mapJson = (JsonDictionary)raw["map"];

			cells = new Dictionary< int, BattlefieldCell >();
			var cellsJson = (JsonCollection)mapJson["cells"];
			// Dictionary.Add throws if two cells share a cell_id.
			cellsJson.ForEach( i => {
				var cell = new BattlefieldCell( (JsonDictionary)i );
				cells.Add( cell.cellId, cell );
			} );
		}

		/// <summary>
		/// Replaces only the main unit, building it from new JSON; other fields are left as they
		/// are.
		/// </summary>
		public void SetMainUnit( JsonDictionary charaJson ) {
			mainUnit = new Unit( charaJson );
		}
	}
}
