/*
 * Builds the animated clips for scenario and battle scenes from resource definitions looked up
 * through the engine's resource domains, wraps each in an Effect or NumberEffect and parents it
 * under the engine's battle canvas. Most builders pass a callback to Instantiate that hides and
 * stops the movie, so the caller decides when it becomes visible and plays. The effect type also
 * chooses the sorting layer, through GetSortingLayerName, which the JSON-driven builders call.
 */
using System;
using System.Collections.Generic;
using Or.Serialization;
using Brirezo.AS;
using Brirezo.Scenario;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Views;

namespace Brirezo.Scenario
{
	public class EffectFactory
	{
		/// <summary>
		/// Reads effect_type and effect_name from raw; chara is optional and defaults to -1,
		/// meaning no target unit. Returns null when no definition is found, so callers must check
		/// for null.
		/// </summary>
		public static Effect CreateEffect (ScenarioEngine engine, JsonDictionary raw)
		{
			string effectType = (string)raw ["effect_type"];
			string effectName = (string)raw ["effect_name"];
			int charaId;
			if (raw.ContainsKey ("chara")) {
				charaId = (int)raw ["chara"];
			} else {
				charaId = -1;
			}
			Brirezo.AS.MovieClass definition = null;
			// For a target unit on the "left" side the name with "_enemy" appended is tried first,
			// for example "slash" becomes "slash_enemy". If that variant is missing, the plain
			// name is used instead.
			if (charaId != -1) {
				var targetUnit = engine.unitManager.Get (charaId);
				if (targetUnit.side == "left") {
					definition = engine.resources.domains.GetDefinition (effectType, effectName + "_enemy", string.Empty);
				}
			}
			if (definition == null) {
				definition = engine.resources.domains.GetDefinition (effectType, effectName, string.Empty);
			}
			if (definition == null) {
				return null;
			}
			string sortingLayerName = EffectFactory.GetSortingLayerName (effectType);
			Brirezo.AS.MovieClip instance = definition.Instantiate (false, sortingLayerName, (movie) => {
				movie.SetVisible (false);
				movie.Stop ();
			}, "LWF Ext");
			var effect = new Effect (instance);
			// A missing blend_mode key gives "normal".
			if (raw.ContainsKey ("blend_mode")) {
				effect.blendMode = (string)raw ["blend_mode"];
			} else {
				effect.blendMode = "normal";
			}
			effect.SetParent (engine.battleCanvas.transform);
			return effect;
		}

		/// <summary>
		/// Builds one clip per character of the "value" string, each showing one digit, all under a
		/// new Sprite root. A non-digit character makes int.Parse throw.
		/// </summary>
		public static NumberEffect CreateDamageEffect (ScenarioEngine engine, JsonDictionary raw)
		{
			string effectType = (string)raw ["effect_type"];
			string effectName = (string)raw ["number_type"];
			Brirezo.AS.MovieClass domain = engine.resources.domains.GetDefinition (effectType, effectName, string.Empty);
			Brirezo.AS.Sprite effectRoot = new GameObject ().AddComponent<Brirezo.AS.Sprite> ();
			effectRoot.transform.SetParent (engine.battleCanvas.transform);
			int NumberImageWidth = 13;
			var damageString = (string)raw ["value"];
			var effects = new List<Brirezo.AS.MovieClip> ();
			for (int digit = 0; digit < damageString.Length; digit++) {
				var effect = domain.Instantiate (false, GetSortingLayerName (effectType), (movie) => {
					movie.SetVisible (false);
					movie.Stop ();
				});
				effect.GotoAndStop (1);
				// Each digit selects the frame one past its value in the "num" child movie, so '0'
				// shows frame 1 and '7' shows frame 8.
				var frame = int.Parse (damageString [digit].ToString ());
				// The handler removes itself on the first render, so the digit frame is set once,
				// after the movie exists.
				effect.player.lwf._root.AddEventHandler ("render", (movie) => {
					movie.lwf._root.ClearEventHandler ("render");
					var root = movie.lwf.SearchMovieInstance ("num");
					if (root != null) {
						root.GotoAndStop (frame + 1);
					}
				});
				if (effectName == "protectDamage" || effectName == "protectContinuous") {
					effect.scale = 0.8f;
				}
				// Digits sit 19.5 units apart (13 × 1.5). Depth is 10 minus the index, so later
				// digits get a smaller z.
				effect.localPosition3 = new Vector3 (NumberImageWidth * 1.5f * digit, 0f, 10 - digit);
				effects.Add (effect);
				effect.transform.SetParent (effectRoot.transform);
			}


			Vector2 pos = engine.unitManager.Get ((int)raw ["chara"]).footPosition;
			// 13 / 2 is integer division and gives 6, so three digits start 18 units left of the
			// unit's foot position.
			effectRoot.calculatedPosition2 = new Vector2 (pos.x - (NumberImageWidth / 2) * effects.Count, pos.y);

			return new NumberEffect (effects.ToArray (), effectName, effectRoot);
		}

		public static Effect CreateEmotion (ScenarioEngine engine, string name, Vector2 pos)
		{
			var clip = engine.resources.domains.GetDefinition ("emotion", name, "").Instantiate (false, "");
			clip.calculatedPosition2 = pos;
			clip.transform.SetParent (engine.battleCanvas.transform);
			return new Effect (clip);
		}

		public static Effect CreateScenarioEffect (ScenarioEngine engine, string effectName)
		{
			var clip = engine.resources.domains.GetDefinition ("scenario", effectName, "").Instantiate (true, "Overlay");
			clip.transform.SetParent (engine.battleCanvas.transform);
			return new Effect (clip);
		}

		/// <summary>
		/// The rarity must be "1", "2" or "3", matching the Rules.PRIZEBOX_RARITY_* constants. Any
		/// other key throws KeyNotFoundException.
		/// </summary>
		public static Effect CreatePrizeBoxEffect (ScenarioEngine engine, string rarity)
		{
			Dictionary<string , string> rarityLinkage = new Dictionary<string, string> () {
				{ "1" , "quest_item_drop_bronze"},
				{ "2" , "quest_item_drop_silver"},
				{ "3" , "quest_item_drop_gold"}
			};

			var clip = engine.resources.domains.GetDefinition ("scenario", rarityLinkage[rarity], "").Instantiate (true, "Overlay");
			clip.transform.SetParent (engine.battleCanvas.transform);
			return new Effect (clip);
		}

		public static Effect CreateScenariofieldPrizeBoxEffect (ScenarioEngine engine, string rarity)
		{
			Dictionary<string , string> rarityLinkage = new Dictionary<string, string> () {
				{ "1" , "battlefield_item_drop_bronze"},
				{ "2" , "battlefield_item_drop_silver"},
				{ "3" , "battlefield_item_drop_gold"}
			};

			var clip = engine.resources.domains.GetDefinition ("battle_field_result", rarityLinkage[rarity], "").Instantiate (true, "Overlay");
			clip.transform.SetParent (engine.battleCanvas.transform);
			return new Effect (clip);
		}

		/// <summary>
		/// Only blendMode "add" selects the "LWF Add" player type. Every other value, including the
		/// default "none", uses "LWF".
		/// </summary>
		public static Effect CreateEffect (ScenarioEngine engine, string domainName, string linkageName, bool lefttop = false, string sortingLayerName = "UI", string blendMode = "none")
		{
			var lwfType = blendMode == "add" ? "LWF Add" : "LWF";
			var clip = engine.resources.domains.GetDefinition (domainName, linkageName, "").Instantiate (lefttop, sortingLayerName, (movie) => {
				movie.SetVisible (false);
				movie.Stop ();
			}, lwfType);
			clip.transform.SetParent (engine.battleCanvas.transform);
			return new Effect (clip);
		}

		public static Effect CreateVisualEffect (ScenarioEngine engine, string domainName, string linkageName, bool lefttop = false, string sortingLayerName = "UI", string blendMode = "none")
		{
			var lwfType = blendMode == "add" ? "LWF Add" : "LWF";
			var clip = engine.resources.domains.GetDefinitionEx (domainName, linkageName, "VisualEffect").Instantiate (lefttop, sortingLayerName, (movie) => {
				movie.SetVisible (false);
				movie.Stop ();
			}, lwfType);
			clip.transform.SetParent (engine.battleCanvas.transform);
			return new Effect (clip);
		}

		/// <summary>
		/// Unlisted types fall back to "ScenarioEffect", the same layer as "unit" and "bad_states".
		/// </summary>
		public static string GetSortingLayerName (string effectType)
		{
			switch (effectType) {
			case "unit":
			case "bad_states":
				return "ScenarioEffect";
			case "miss":
			case "damage":
				return "ScenarioOverlay";
			case "field":
				return "ScenarioFieldEffect";
			case "playerSkill":
			case "unitSkill":
			case "screen":
				return "Overlay";
			default:
				return "ScenarioEffect";
			}
		}
	}
}
