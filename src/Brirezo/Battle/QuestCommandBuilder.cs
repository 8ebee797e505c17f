/*
 * Turns quest JSON into command trees. CreateCommand dispatches on "command_type". "chain", "turn"
 * and "turns" build their children recursively through Build. "start", "enter", "next", "finish"
 * and "leave" are wrapped in chains together with generated fade, run or leave commands. "battle"
 * keeps its list index, and other types are resolved by name, with a wait command as the last
 * fallback. BuildCommands walks a list from an index and stops after the first "next".
 * RestoreCommands puts state-rebuilding commands in front of that list when a quest resumes
 * partway through.
 */
using Brirezo.Battle.Commands;
using Brirezo.Battle.Core;
using Brirezo.Battle.Extensions;
using Brirezo.Battle.Helpers;
using Brirezo.Battle.InnerCommands;
using Or.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;

namespace Brirezo.Battle
{
	public class QuestCommandBuilder : CommandBuilder
	{
		public QuestCommandBuilder() : base()
		{
		}

		/// <summary>
		/// Build always passes index 0, so a battle command nested inside chain or turn children
		/// gets index 0.
		/// </summary>
		public override Command Build(JsonDictionary raw)
		{
			return this.CreateCommand(raw, 0);
		}

		/// <summary>
		/// 指定インデックス以降のJSONからCommandChain(中にCommandBattleを含む)を作る.
		/// </summary>
		/// <param name="commandStartIndex">コマンドを作り始めるインデックス</param>
		/// <returns>CommandChain</returns>
		public Command BuildCommands(JsonCollection raws, int commandStartIndex = 0)
		{
			CommandChain commands = new CommandChain((JsonDictionary)Json.Deserialize("{}"));
			for (int i = commandStartIndex; i < raws.Count; i++)
			{
				JsonObject raw = raws[i];
				string commandType = (string)raw["command_type"];
				// While skipping, presentation commands are dropped instead of being built. "next"
				// is not in the skip list, so the break below still happens.
				if (engine.shared.isSkip && this.CheckSkipCommandType(commandType))
				{
					continue;
				}

				Command command = this.CreateCommand((JsonDictionary)raw, i);
				commands.Entry(command);
				// "next" is entered before the loop stops. For example, with [bgm, text, next,
				// battle] starting at 0, the chain gets bgm, text and next, and battle is left for
				// a later call.
				if (commandType == "next")
				{
					break;
				}
			}

			return commands;
		}

		/// <summary>
		/// 復元するためのコマンドを作る.
		/// </summary>
		/// <param name="restoreJson">復元JSON</param>
		/// <returns>CommandChain</returns>
		public Command RestoreCommands(JsonDictionary restoreJson)
		{
			CommandChain commands = new CommandChain((JsonDictionary)Json.Deserialize("{}"));

			int commandStartIndex = 0;
			JsonDictionary baseJson = (JsonDictionary)restoreJson["base"];
			JsonCollection commandsJson = (JsonCollection)baseJson["commands"];
			// A missing key counts as false.
			bool isBattle = restoreJson.ContainsKey("is_battle") && (bool)restoreJson["is_battle"];
			bool lose = restoreJson.ContainsKey("lose") && (bool)restoreJson["lose"];

			if ((int)baseJson["current"] >= 1)
			{
				// This condition equals isBattle || !lose. A restore that lost outside battle
				// therefore replays from index 0. If the list has no "battle" command, FindIndex
				// returns -1 and Math.Max clamps it to 0.
				if (isBattle || (!isBattle && !lose))
				{
					//開始地点をバトルコマンドの場所へ
					commandStartIndex = Math.Max(0, commandsJson.FindIndex(i => (string)i["command_type"] == "battle"));
				}

				//復元専用fairy、background、colorコマンド取得
				this.CreateRestoreCommand(commandsJson, commands);
			}

			// For a non-battle start with no restore this adds the first bgm in the list; a restore
			// already added the most recent one in CreateRestoreCommand.
			if (!isBattle && (int)baseJson["current"] < 1)
			{
				//復元専用bgmコマンド取得
				this.CreateRestoreBgmCommand(commandsJson, commands);
			}

			// The main command list is entered after any restore commands that were added above.
			Command battleCommand = this.BuildCommands(commandsJson, commandStartIndex);
			commands.Entry(battleCommand);
			return commands;
		}

		/// <summary>
		/// コマンドを新規作成
		/// </summary>
		private Command CreateCommand(JsonDictionary raw, int index = 0)
		{
			Command command = null;
			string commandType = (string)raw["command_type"];
			switch (commandType)
			{
				case "commands":
					command = this.CreateCommands(raw);
					break;
				case "chain":
					CommandChain chains = new CommandChain(raw);

					//子供を作成して積む
					if (raw.ContainsKey("children"))
					{
						JsonCollection children = (JsonCollection)raw["children"];
						children.ForEach(child =>
						{
							chains.Entry(this.Build((JsonDictionary)child));
						});
					}

					command = chains;
					break;
				case "turn":
					CommandTurn turn = new CommandTurn(raw);

					//子供を作成して積む
					if (raw.ContainsKey("before_command") && raw["before_command"] != null)
					{
						turn.Entry(this.Build((JsonDictionary)raw["before_command"]));
					}
					if (raw.ContainsKey("command") && raw["command"] != null)
					{
						turn.Entry(this.Build((JsonDictionary)raw["command"]));
					}
					if (raw.ContainsKey("after_command") && raw["after_command"] != null)
					{
						turn.EntryAfterCommand(this.Build((JsonDictionary)raw["after_command"]));
					}

					command = turn;
					break;
				case "turns":
					CommandTurns turns = new CommandTurns(raw, null);
					JsonCollection children1 = (JsonCollection)raw["children"];
					children1.ForEach(child =>
						{
							turns.Entry(this.Build((JsonDictionary)child) as CommandTurn);
						});
					command = turns;
					break;
				case "start":
					command = this.CreateCommandStart(raw);
					break;
				case "enter":
					command = this.CreateCommandEnter(raw);
					break;
				case "next":
					command = this.CreateCommandNext(raw);
					break;
				case "finish":
					command = this.CreateCommandFinish(raw);
					break;
				case "leave":
					command = this.CreateCommandLeave(raw);
					break;
				case "battle":
					// index is the position in the list that BuildCommands walks, so the battle
					// command knows where it sits.
					QuestCommandBattle battle = new QuestCommandBattle(raw, index);
					command = battle;
					break;
				default:
					// Unlisted types are created by name through the base class, first under the
					// QuestCommand name and then, below, under the general Command name.
					command = this.CreateCommand("Brirezo.Battle.Commands.QuestCommand", raw);
					break;
			}

			if (command == null)
			{
				command = this.CreateCommand("Brirezo.Battle.Commands.Command", raw);
			}

			// CommandWait is the last fallback, so CreateCommand never returns null.
			if (command == null)
			{
				command = new CommandWait(raw);
			}
			return command;
		}

		/// <summary>
		/// スキップする対象のコマンドタイプかどうかのチェック.
		/// </summary>
		private bool CheckSkipCommandType(string commandType)
		{
			// Array.Find returns the matching string or null, so this is a membership test over
			// the ten listed types.
			return Array.Find(new string[] { "page", "text", "newline", "endpage", "wait", "emotion", "quake", "sound", "effect", "fade" }, (key) => { return key == commandType; }) != null;
		}

		/// <summary>
		/// 復元用BGMコマンド取得.
		/// </summary>
		/// <param name="commandsJson">コマンドJSONリスト</param>
		/// <param name="targetCommands">作成したコマンド格納用カレントコマンド</param>
		private void CreateRestoreBgmCommand(JsonCollection commandsJson, CommandChain targetCommands)
		{
			// Only the first "bgm" in the list is used.
			foreach (JsonObject commandJson in commandsJson)
			{
				if ((string)commandJson["command_type"] == "bgm")
				{
					targetCommands.Entry(this.CreateCommand((JsonDictionary)commandJson));
					break;
				}
			}
		}

		/// <summary>
		/// 復元用コマンド取得(前回クエストに所属していなかったfairy、bg、color)
		/// </summary>
		/// <param name="commandsJson">コマンドJSONリスト</param>
		/// <param name="targetCommands">作成したコマンド格納用カレントコマンド</param>
		private void CreateRestoreCommand(JsonCollection commandsJson, CommandChain targetCommands)
		{
			// All fairy, background and color commands are collected from the whole list, not only
			// those up to the current position.
			string[] targetTypes = new string[] { "fairy", "background", "color" };
			foreach (JsonObject commandJson in commandsJson)
			{
				if (targetTypes.Contains((string)commandJson["command_type"]))
				{
					targetCommands.Entry(this.CreateCommand((JsonDictionary)commandJson));
				}
			}

			// The current position is read from engine.shared.raw, not from the restore JSON. The
			// loop walks backward from it, inclusive, to find the most recent bgm. With current 5
			// and bgm commands at 1 and 4, the one at 4 is chosen.
			int currentIndex = (int)engine.shared.raw["current"];
			for (int i = currentIndex; i >= 0; i--)
			{
				if ((string)commandsJson[i]["command_type"] == "bgm")
				{
					targetCommands.Entry(this.CreateCommand((JsonDictionary)commandsJson[i]));
					break;
				}
			}

			//配置
			targetCommands.Entry(this.CreateCommand((JsonDictionary)Json.Deserialize("{\"command_type\": \"enter\", \"slots\": [0,1,2,3,4,5]}")));
			targetCommands.Entry(this.CreateCommand((JsonDictionary)Json.Deserialize("{\"command_type\": \"start\", \"fade_type\": \"fade\"}")));
		}

		private Command CreateCommandStart(JsonDictionary raw)
		{
			// The fade JSON is always added, and run JSON for all units only when fade_type is
			// "walk". The group is wrapped by CreateCommands and entered before QuestCommandStart.
			List<object> children = new List<object>()
			{
				JsonHelper.CreateFadeCommandJson(raw)
			};

			if ((string)raw["fade_type"] == "walk")
			{
				// キャラクター移動アニメーションを追加
				children.Add(JsonHelper.CreateRunCommandJson(raw, engine.unitManager.GetAll()));
			}

			CommandChain chain = new CommandChain(new Hashtable() {
				{ "command_type", "chain" },
			}.ToJson());
			chain.Entry(CreateCommands(new Hashtable() {
				{ "children", children.ToJson() }
			}));
			chain.Entry(new QuestCommandStart(raw));
			return chain;
		}

		private Command CreateCommandEnter(JsonDictionary raw)
		{
			List<object> children = new List<object>()
			{
				JsonHelper.CreateRunCommandJson(raw, engine.unitManager.GetAll())
			};

			CommandChain chain = new CommandChain(new Hashtable() {
				{ "command_type", "chain" },
			}.ToJson());
			chain.Entry(CreateCommands(new Hashtable() {
				{ "children", children.ToJson() }
			}));
			chain.Entry(new QuestCommandEnter(raw));

			return chain;
		}

		private Command CreateCommandNext(JsonDictionary raw)
		{
			List<object> children = new List<object>()
			{
				JsonHelper.CreateFadeCommandJson(raw)
			};
			if ((string)raw["fade_type"] == "walk")
			{
				// キャラクター移動アニメーションを追加
				children.Add(JsonHelper.CreateRunCommandJson(raw, engine.unitManager.GetAll()));
			}

			CommandChain chain = new CommandChain(new Hashtable() {
				{ "command_type", "chain" },
			}.ToJson());
			chain.Entry(CreateCommands(new Hashtable() {
				{ "children", children.ToJson() }
			}));
			chain.Entry(new QuestCommandNext(raw));
			return chain;
		}

		private Command CreateCommandFinish(JsonDictionary raw)
		{
			List<object> children = new List<object>()
			{
				JsonHelper.CreateFadeCommandJson(raw)
			};
			if ((string)raw["fade_type"] == "walk")
			{
				// キャラクター移動アニメーションを追加
				children.Add(JsonHelper.CreateRunCommandJson(raw, engine.unitManager.GetAll()));
			}

			CommandChain chain = new CommandChain(new Hashtable() {
				{ "command_type", "chain" },
			}.ToJson());
			// Unlike start, enter and next, QuestCommandFinish is entered before its fade or run
			// group.
			chain.Entry(new QuestCommandFinish(raw));
			chain.Entry(CreateCommands(new Hashtable() {
				{ "children", children.ToJson() }
			}));
			return chain;
		}

		private Command CreateCommandLeave(JsonDictionary raw)
		{
			// Leave builds leave-command JSON for all units in place of the fade and run commands.
			List<object> children = new List<object>()
			{
				JsonHelper.CreateLeaveCommandJson(raw, engine.unitManager.GetAll())
			};

			CommandChain chain = new CommandChain(new Hashtable() {
				{ "command_type", "chain" },
			}.ToJson());
			chain.Entry(CreateCommands(new Hashtable() {
				{ "children", children.ToJson() }
			}));
			chain.Entry(new QuestCommandLeave(raw));
			return chain;
		}
	}
}
