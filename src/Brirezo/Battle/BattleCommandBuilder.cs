/*
 * Builds a tree of battle commands from parsed JSON by switching on the "command_type" string and
 * calling itself for nested entries. Chains take their "children" in order, and a turn takes an
 * optional before, main and after command. A turn list also adds an extra death-animation turn
 * after any turn where a right-side unit newly needs one. A null result from any branch comes back
 * as a CommandWait built from the same JSON, so Build never returns null.
 */
using System;
using System.Collections;
using Or.Serialization;
using UniLinq;
using Brirezo.Battle.Core;
using Brirezo.Battle.Commands;
using Brirezo.Battle.InnerCommands;
using Brirezo.Battle.Extensions;


namespace Brirezo.Battle
{
	public class BattleCommandBuilder : CommandBuilder
	{
		public BattleCommandBuilder()
		{
		}

		public override Command Build (JsonDictionary raw)
		{
			return Build (raw, null);
		}

		/// <summary>
		/// stopTurns is passed on only to a top-level CommandTurns. Nested calls use the
		/// one-argument overload, so a turn list found deeper in the tree gets null.
		/// </summary>
		public Command Build(JsonDictionary raw, JsonCollection stopTurns)
		{
			Command command = null;

			switch (raw["command_type"].ToString ())
			{
				case "commands":
					command = CreateCommands (raw);
					break;
				case "chain":
					CommandChain commandChain = new CommandChain (raw);
					if (raw.ContainsKey ("children"))
					{
						JsonCollection children = (JsonCollection)raw["children"];
						// Each child is built by the same dispatch and entered in source order.
						children.ForEach(child => commandChain.Entry (Build ((JsonDictionary)child)));
					}

					command = commandChain;
					break;
				case "turn":
					CommandTurn commandTurn = new CommandTurn (raw);

					// before_command and command both go through Entry, in that order.
					// after_command goes through EntryAfterCommand instead. A key that is missing
					// or null is skipped.
					if (raw.ContainsKey ("before_command") && raw["before_command"] != null) {
						commandTurn.Entry(Build((JsonDictionary)raw["before_command"]));
					}

					if (raw.ContainsKey ("command") && raw["command"] != null) {
						commandTurn.Entry(Build((JsonDictionary)raw["command"]));
					}

					if (raw.ContainsKey ("after_command") && raw["after_command"] != null) {
						commandTurn.EntryAfterCommand(Build((JsonDictionary)raw["after_command"]));
					}

					command = commandTurn;
					break;
				case "turns":
					// The right-side units are fetched once, before the loop. A unit's position in
					// this array becomes the "chara" of its death turn.
					BattleUnit[] units = engine.unitManager.GetAll ("right");
					CommandTurns commandTurns = new CommandTurns (raw, stopTurns);
					JsonCollection children2 = (JsonCollection)raw["children"];
					children2.ForEach(child => {
						// Each child is expected to build into a CommandTurn.
						CommandTurn turn = Build ((JsonDictionary)child) as CommandTurn;
						commandTurns.Entry (turn);

						// After each turn, a unit flagged to play its death animation but not yet
						// marked played gets its own turn right after it. Setting
						// playedDeathAnimation stops a second one. For example, if the unit at
						// index 1 becomes flagged during turn 3, a turn with chara 1 and index 3
						// follows, and both turns are marked isDeathAnimation.
						BattleUnit[] units2 = Array.FindAll (units, unit => unit.model.playDeathAnimation && !unit.model.playedDeathAnimation);
						Array.ForEach (units2, unit => 
						{
							unit.model.playedDeathAnimation = true;
							CommandTurn deathAnimationTurn = new CommandTurn(new Hashtable()
                        {
							{"chara", System.Array.IndexOf(units, unit)},
							{"index", turn.index },
						}.ToJson());
						turn.isDeathAnimation = deathAnimationTurn.isDeathAnimation = true;
						deathAnimationTurn.Entry(new CommandDeathCutin(unit.cardId));
						commandTurns.Entry(deathAnimationTurn);
					});
					});

					command = commandTurns;
					break;
				case "recovery":
					command = new RecoveryCommands (raw);
					break;
				case "damage":
					command = Brirezo.Battle.Commands.CommandDamage.Build (engine, raw);
					break;
				default:
					command = CreateCommand ("Brirezo.Battle.Commands.Command", raw);
					break;
			}

			return command ?? new CommandWait (raw);
		}
	}
}
