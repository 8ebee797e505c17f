/*
 * Builds battle command trees as JsonDictionary objects by filling Hashtables and converting them
 * with ToJson. The run and leave builders pick living units on one side and nest, for each one, an
 * animation command and a forward command inside a "commands" block. That block is wrapped in a
 * "turn" command for the unit. All turns then go under a top-level "commands" node. Every
 * animation and forward command uses 18 frames and a manual break type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Or.Serialization;
using Brirezo.Battle.Extensions;

namespace Brirezo.Battle.Helpers
{
	public class JsonHelper
	{
		/// <summary>
		/// Copies only fade_type from raw into a new fade command.
		/// </summary>
		public static JsonDictionary CreateFadeCommandJson(JsonDictionary raw)
		{
			var commandTable = new Hashtable()
			{
				{
					"command_type",
					"fade"
				},
				{
					"fade_type",
					raw["fade_type"]
				}
			};
			return commandTable.ToJson();
		}
		public static JsonDictionary CreateRunAnimationCommandJson(int charaIndex)
		{
			var commandTable = new Hashtable()
			{
				{
					"command_type",
					"animation"
				},
				{
					"chara",
					charaIndex
				},
				{
					"animation_name",
					"run"
				},
				{
					"break_type",
					"manual"
				},
				{
					"frame",
					18
				}
			};
			return commandTable.ToJson();
		}
		public static JsonDictionary CreateLeaveAnimationCommandJson(int charaIndex)
		{
			var commandTable = new Hashtable()
			{
				{
					"command_type",
					"animation"
				},
				{
					"chara",
					charaIndex
				},
				{
					"animation_name",
					"leave"
				},
				{
					"break_type",
					"manual"
				},
				{
					"frame",
					18
				}
			};
			return commandTable.ToJson();
		}
		/// <summary>
		/// For "next" or "leave" the target z moves 7 forward and offscreen is false; any other
		/// type keeps the default z and sets offscreen true. For example, z = 2 with "next" gives
		/// 9.
		/// </summary>
		public static JsonDictionary CreateForwardCommandJson(string commandType, int charaIndex, BattleUnit unit)
		{
			bool offscreen = true;
			var z = unit.defaultGridPosition.z;
			if (commandType == "next" || commandType == "leave")
			{
				offscreen = false;
				z += 7;
			}
			var commandTable = new Hashtable()
			{
				{
					"command_type",
					"forward"
				},
				{
					"chara",
					charaIndex
				},
				{
					"break_type",
					"manual"
				},
				{
					"frame",
					18
				},
				{
					"offscreen",
					offscreen
				},
				{
					"to",
					new Hashtable()
					{
						{
							"x",
							unit.defaultGridPosition.x
						},
						{
							"z",
							z
						}
					}.ToJson()
				}
			};
			return commandTable.ToJson();
		}
		/// <summary>
		/// Always moves the target 8 along z with offscreen false; z = 2 gives 10.
		/// </summary>
		public static JsonDictionary CreateForwardOffscreenCommandJson(int charaIndex, BattleUnit unit)
		{
			var z = unit.defaultGridPosition.z + 8;
			var commandTable = new Hashtable()
			{
				{
					"command_type",
					"forward"
				},
				{
					"chara",
					charaIndex
				},
				{
					"break_type",
					"manual"
				},
				{
					"frame",
					18
				},
				{
					"offscreen",
					false
				},
				{
					"to",
					new Hashtable()
					{
						{
							"x",
							unit.defaultGridPosition.x
						},
						{
							"z",
							z
						}
					}.ToJson()
				}
			};
			return commandTable.ToJson();
		}
		/// <summary>
		/// Wraps the given children in a "commands" node so a unit's actions run as one turn.
		/// </summary>
		public static JsonDictionary CreateTurnCommandJson(int charaIndex, JsonCollection children)
		{
			var turnCommandTable = new Hashtable()
            {
				{
					"command_type",
					"turn"
				},
				{
					"chara",
					charaIndex
				},
				{
					"command",
					new Hashtable()
					{
						{
							"command_type",
							"commands"
						},
						{
							"children",
							children
						}
					}.ToJson()
				}
            };
			return turnCommandTable.ToJson();
		}
		public static JsonDictionary CreateRunCommandJson(JsonDictionary raw, BattleUnit[] units)
		{
			string commandType = (string)raw["command_type"];
			BattleUnit[] filteredUnits = JsonHelper.FilterTargets(raw, units);
			// Starts from an empty JSON array, so no matching units yield a "commands" node with
			// no children.
			JsonCollection collection = (JsonCollection)Json.Deserialize("[]");
			Array.ForEach(filteredUnits, delegate(BattleUnit unit)
            {
				// The chara index is the unit's position in the full units array, not in the
				// filtered list.
				int index = Array.IndexOf(units, unit);
				
				var children = new List<object>()
				{
					CreateRunAnimationCommandJson(index),
					CreateForwardCommandJson(commandType, index, unit)
				}.ToJson();

				collection.AddObject(CreateTurnCommandJson(index, children));
			});
			var commandTable = new Hashtable()
			{
				{
					"command_type",
					"commands"
				},
				{
					"children",
					collection
				}
			};
			return commandTable.ToJson();
		}
		public static JsonDictionary CreateLeaveCommandJson(JsonDictionary raw, BattleUnit[] units)
		{
			BattleUnit[] filteredUnits = JsonHelper.FilterTargets(raw, units);
			JsonCollection collection = (JsonCollection)Json.Deserialize("[]");
			Array.ForEach(filteredUnits, delegate (BattleUnit unit)
			{
				int index = Array.IndexOf(units, unit);

				var children = new List<object>()
				{
					CreateLeaveAnimationCommandJson(index),
					CreateForwardOffscreenCommandJson(index, unit)
				}.ToJson();
				
				collection.AddObject(CreateTurnCommandJson(index, children));
			});
			var commandTable = new Hashtable()
			{
				{
					"command_type",
					"commands"
				},
				{
					"children",
					collection
				}
			};
			return commandTable.ToJson();
		}
		/// <summary>
		/// The side defaults to "right" when raw has none. Slots only narrow the result when the
		/// side is "left" and a slots list is present; otherwise every living unit on that side is
		/// returned.
		/// </summary>
		private static BattleUnit[] FilterTargets(JsonDictionary raw, BattleUnit[] units)
		{
			string side = raw.ContainsKey("side") ? ((string)raw["side"]) : "right";
			int[] slots = !raw.ContainsKey("slots") ? null : (
								from slot
								in (JsonCollection)raw["slots"]
								select (int)slot
							).ToArray();

			if (side == "left" && slots != null)
			{
				return Array.FindAll(units, (BattleUnit i) => !i.isDeath && i.side == side && slots.Contains(i.slot));
			}
			return Array.FindAll(units, (BattleUnit i) => !i.isDeath && i.side == side);
		}
	}
}
