/*
 * Turns scenario JSON entries into executable command trees. BuildCommands walks a command list
 * into one CommandChain and stops after the first "next" entry. CreateCommand picks a command
 * class for each command_type, and nested chain, turn and turns entries recurse through Build.
 * Start, enter, next, finish and leave are each wrapped in a chain that pairs the scenario command
 * with generated fade, run or leave commands. RestoreCommands rebuilds a resumed scene: it queues
 * the lingering fairy, background and color state and the latest bgm, then replays the list from a
 * chosen index.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Or.Serialization;
using UniLinq;
using Brirezo.Battle.Extensions;
using Brirezo.Battle.Helpers;
using Brirezo.Scenario.Core;
using Brirezo.Scenario.Commands;

namespace Brirezo.Scenario
{
  public class ScenarioCommandBuilder : CommandBuilder
  {
    #region Public Functions

    /// <summary>
    /// コマンドを作成する.
  	/// </summary>
    /// <param name="raw">Raw.</param>
    public override Core.Command Build(Or.Serialization.JsonDictionary raw)
    {
      // Top-level entries and nested children all come through here with index 0.
      return CreateCommand(raw, 0);
    }

    /// <summary>
    /// 開始位置を指定してコマンドを作成する.
    /// </summary>
    /// <returns>The commands.</returns>
    /// <param name="raws">Json.</param>
    /// <param name="commandStartIndex">Command start index.</param>
    public Core.Command BuildCommands(JsonCollection raws, int commandStartIndex = 0)
    {
      // An empty JSON object serves as the raw data of the outer chain that collects every built
      // command.
      var targetCommands = new CommandChain((JsonDictionary)Json.Deserialize("{}"));
      for (var index = commandStartIndex; index < raws.Count; index ++) {
        var raw = raws[index];
        var commandType = (string)raw["command_type"];

        var createCommand = CreateCommand((JsonDictionary)raw, index);
        targetCommands.Entry(createCommand);

        // The next command is entered before the break, so it ends the chain. For example, types
        // [bgm, text, next, text] from index 0 give bgm, text and next, and the last text is never
        // built.
        if (commandType == "next")
          break;
      }
      
      return targetCommands;
    }
    
    #region Restore Functions

    /// <summary>
    /// 復帰用のコマンド作成.
    /// </summary>
    /// <param name="restoreJson">操作対象JSON.</param>
    public Core.Command RestoreCommands(JsonDictionary restoreJson)
    {
      // Restored state is entered first, so it sits ahead of the replayed commands appended at the
      // end.
      var targetCommands = new CommandChain((JsonDictionary)Json.Deserialize("{}"));
      
      //// 復帰用コマンド.
      var currentIndex = 0;
      var baseJson = (JsonDictionary)restoreJson["base"];
      var commandsJson = (JsonCollection)baseJson["commands"];
      // A missing is_battle or lose key counts as false.
      var isBattle = restoreJson.ContainsKey("is_battle") && (bool)restoreJson["is_battle"];

      // A current value of 1 or more in base marks a scene already under way, and the restore
      // commands are then queued ahead of the replay.
      if ((int)baseJson["current"] >= 1) {
        var isLose = restoreJson.ContainsKey("lose") && (bool)restoreJson["lose"];
        // The condition reduces to isBattle or not lost, so only a lost non-battle scene replays
        // from the start. FindIndex returns -1 when there is no "battle" entry, and that case
        // starts from index 0.
        if (isBattle || (!isBattle && !isLose)) {
          // Example: types [bgm, fairy, battle, text, next] give index 2, so the replay begins at
          // the battle entry.
          currentIndex = Math.Max(0, commandsJson.FindIndex(i => (string)i["command_type"] == "battle"));
        }
        CreateRestoreCommand(commandsJson, targetCommands);
      }
      
      if (!isBattle && (int)baseJson["current"] < 1) {        
        // Outside battle with no restore, the first "bgm" in the list is queued. A restore already
        // queues the most recent bgm from CreateRestoreCommand.
        CreateRestoreBgmCommand(commandsJson, targetCommands);
      }

      // The replay stops after the first next at or after currentIndex, just as in BuildCommands.
      var commands = BuildCommands(commandsJson, currentIndex);
      targetCommands.Entry(commands);
      
      return targetCommands;
    }

    /// <summary>
    /// 復帰に不要なコマンドかの判定.
    /// </summary>
    /// <returns>true:close.</returns>
    /// <param name="commandType">コマンド種別.</param>
    bool CheckSkipCommandType(string commandType)
    {
      var skipCommandTypes = new string[]{
        "page",
        "text",
        "newline",
        "endpage",
        "wait",
        "emotion",
        "quake",
        "sound",
        "effect",
        "fade"
      };
      
      // Array.Find returns null when no key matches, so an unknown or null commandType gives
      // false.
      return Array.Find(skipCommandTypes, key => {
        return key == commandType;
      }) != null;
    }

    /// <summary>
    /// [復帰]BGMコマンド作成.
    /// </summary>
    /// <param name="commandsJson">操作対象JSON.</param>
    /// <param name="targetCommands">操作先コマンド.</param>
    void CreateRestoreBgmCommand(JsonCollection commandsJson, CommandChain targetCommands)
    {
      // Scans from the start and queues only the first bgm found; with none, nothing is added.
      foreach (var item in commandsJson)
      {
        var type =  (string)item["command_type"];
        if(type == "bgm"){
          targetCommands.Entry(CreateCommand((JsonDictionary)item));
          break;
        }
      }
    }
    
    /// <summary>
    /// [復帰]残留用のコマンド作成.
    /// </summary>
    /// <param name="commandsJson">操作対象.</param>
    /// <param name="targetCommands">操作先コマンド.</param>
    void CreateRestoreCommand(JsonCollection commandsJson, CommandChain targetCommands)
    {
      //// 残留対象のコマンド取得.
      var remainCommandTypes = new string[]{
        "fairy",
        "background",
        "color"
      };
      
      // Every matching entry in the whole list is queued in list order, including entries after
      // the current position.
      foreach(var item in commandsJson)
      {
        //// Fairy、Background、Colorのコマンドだけ.
        if (remainCommandTypes.Contains((string)item["command_type"])) {
          targetCommands.Entry(CreateCommand((JsonDictionary)item));
        }
      }
      
      //// bgmの中で最新のものを選ぶ.
      int index = (int)engine.shared.raw["current"];
      // Walks backward from the current index in engine.shared.raw, not the one in the restore
      // JSON, and that index must be valid for commandsJson. Only the nearest bgm at or before it
      // is queued: with bgm at 1 and 4 and current 3, the bgm at 1 is used. If there is none, no
      // bgm is added.
      for (int i = index; i >= 0; i--)
      {
        int type =  (string)commandsJson[i]["command_type"] == "bgm"? 0:1;
        if(type == 0){
          targetCommands.Entry(CreateCommand((JsonDictionary)commandsJson[i]));
          break;
        }
      } 

      
      //// 敵の不透明度0対応.
      targetCommands.Entry(CreateCommand((JsonDictionary)Json.Deserialize("{\"command_type\": \"enter\", \"slots\": [0,1,2,3,4,5]}")));
      // This start has fade_type fade, so CreateCommandStart adds only the fade transition and no
      // run command.
      targetCommands.Entry(CreateCommand((JsonDictionary)Json.Deserialize("{\"command_type\": \"start\", \"fade_type\": \"fade\"}")));
      
    }

    #endregion
    
    #endregion
    
    #region Private Functions

    /// <summary>
    /// 指定したコマンドJSONでコマンド作成する.
    /// </summary>
    /// <returns>The command.</returns>
    /// <param name="raw">Raw.</param>
    /// <param name="index">Index.</param>
    Core.Command CreateCommand(JsonDictionary raw, int index = 0)
    {
      Core.Command command = null;

      var commandType = (string)raw["command_type"];

      // Dispatches on command_type. Nested entries go back through Build, so children of chain,
      // turn and turns may be any supported type.
      switch (commandType) {
        case "commands": command = CreateCommands (raw); break;
        case "chain": 
          var commandChain = new CommandChain(raw);
          // A chain without children is still returned, empty.
          if (raw.ContainsKey("children")) {
            var children = (JsonCollection)raw["children"];
            children.ForEach(child => {
              commandChain.Entry(Build((JsonDictionary)child));
            });
          }
          command = commandChain;
          break;
        case "turn":
          var commandTurn = new CommandTurn(raw);
          // The before and main commands go through Entry, while after_command goes through
          // EntryAfterCommand; keys that are missing or null are skipped.
          if (raw.ContainsKey("before_command") && raw["before_command"] != null) {
            commandTurn.Entry(Build((JsonDictionary)raw["before_command"]));
          }          
          if (raw.ContainsKey("command") && raw["command"] != null) {
            commandTurn.Entry(Build((JsonDictionary)raw["command"]));
          }
          if (raw.ContainsKey("after_command") && raw["after_command"] != null) {
            commandTurn.EntryAfterCommand(Build((JsonDictionary)raw["after_command"]));
          }
          command = commandTurn;
          break;
        case "turns":
          var commandTurns = new CommandTurns(raw, null);
          // Unlike chain, turns requires a children key; each child is built and then cast with as
          // to CommandTurn.
          var turnChildren = (JsonCollection)raw["children"];
          turnChildren.ForEach(ch => {
            commandTurns.Entry(Build((JsonDictionary)ch) as CommandTurn);
          });
          command = commandTurns;
          break;
        case "start": command = CreateCommandStart (raw); break;
        case "enter": command = CreateCommandEnter (raw); break;
        case "next": command = CreateCommandNext (raw); break;
        case "finish": command = CreateCommandFinish (raw); break;
        case "leave": command = CreateCommandLeave (raw); break;
        case "battle": command = new ScenarioCommandBattle (raw); break;
        // Other types, such as bgm or fairy, are resolved by the base class from this type name.
        default: command = CreateCommand (string.Concat ("Brirezo.Scenario.Commands.", "ScenarioCommand"), raw); break;
      }

      // Fallbacks run in order: first the generic Command type name, then a CommandWait, so a
      // non-null command is always returned.
      if (command == null) {
        command = CreateCommand (string.Concat ("Brirezo.Scenario.Commands.", "Command"), raw);
      }

      if (command == null) {
        command = new CommandWait (raw);
      }

      return command;
    }
    
    /// <summary>
    /// Startコマンド作成.
    /// </summary>
    /// <returns>The command start.</returns>
    /// <param name="raw">JSON.</param>
    Core.Command CreateCommandStart(JsonDictionary raw)
    {
      // The fade entry is always first; a run entry over every unit follows only when fade_type is
      // walk.
      var commands = new List<object>();
      commands.Add(JsonHelper.CreateFadeCommandJson(raw));      
      if ((string)raw["fade_type"] == "walk") {
        commands.Add(JsonHelper.CreateRunCommandJson(raw, engine.unitManager.GetAll()));
      }
      
      var commandChain = new CommandChain(new Hashtable{{"command_type", "chain"}}.ToJson());
      // The transitions go in as one commands group entered ahead of ScenarioCommandStart.
      commandChain.Entry(CreateCommands(new Hashtable{{"children", commands.ToJson()}}));
      commandChain.Entry(new ScenarioCommandStart(raw));
      return commandChain;
    }

    /// <summary>
    /// Enterコマンド作成.
    /// </summary>
    /// <returns>The command enter.</returns>
    /// <param name="raw">JSON.</param>
    Core.Command CreateCommandEnter(JsonDictionary raw)
    {
      var commands = new List<object>();
      // Enter always adds a run entry over all units, whatever fade_type says.
      commands.Add(JsonHelper.CreateRunCommandJson(raw, engine.unitManager.GetAll()));

      var commandChain = new CommandChain(new Hashtable { { "command_type", "chain" } }.ToJson());
      commandChain.Entry(CreateCommands(new Hashtable{{"children", commands.ToJson()}}));

      //BattleEnter
      commandChain.Entry(new ScenarioCommandEnter(raw));

      return commandChain;

    }

    /// <summary>
    /// Nextコマンド作成.
    /// </summary>
    /// <returns>The command next.</returns>
    /// <param name="raw">JSON.</param>
    Core.Command CreateCommandNext(JsonDictionary raw)
    {
      var commands = new List<object>();
      commands.Add(JsonHelper.CreateFadeCommandJson(raw));
      if ((string)raw["fade_type"] == "walk") {
        commands.Add(JsonHelper.CreateRunCommandJson(raw, engine.unitManager.GetAll()));
      }
      
      var commandChain = new CommandChain(new Hashtable{{"command_type", "chain"}}.ToJson());
      commandChain.Entry(CreateCommands(new Hashtable{{"children", commands.ToJson()}}));
      // Same layout as Start: the transition group comes first, then ScenarioCommandNext.
      commandChain.Entry(new ScenarioCommandNext(raw));
      return commandChain;
    }

    /// <summary>
    /// Finishコマンド作成.
    /// </summary>
    /// <returns>The command finish.</returns>
    /// <param name="raw">JSON.</param>
    Core.Command CreateCommandFinish(JsonDictionary raw)
    {
      var commands = new List<object>();
      commands.Add(JsonHelper.CreateFadeCommandJson(raw));
      if ((string)raw["fade_type"] == "walk") {
        commands.Add(JsonHelper.CreateRunCommandJson(raw, engine.unitManager.GetAll()));
      }
      
      var commandChain = new CommandChain(new Hashtable{{"command_type", "chain"}}.ToJson());
      // Unlike Start and Next, Finish enters ScenarioCommandFinish before the transition group.
      commandChain.Entry(new ScenarioCommandFinish(raw));
      commandChain.Entry(CreateCommands(new Hashtable{{"children", commands.ToJson()}}));
      return commandChain;
    }

    /// <summary>
    /// Leaveコマンド作成.
    /// </summary>
    /// <returns>The command leave.</returns>
    /// <param name="raw">JSON.</param>
    Core.Command CreateCommandLeave(JsonDictionary raw)
    {
      var commands = new List<object>();
      // The leave entry is built from raw and every unit, and ScenarioCommandLeave follows it.
      commands.Add(JsonHelper.CreateLeaveCommandJson(raw, engine.unitManager.GetAll()));
      
      var commandChain = new CommandChain(new Hashtable{{"command_type", "chain"}}.ToJson());
      commandChain.Entry(CreateCommands(new Hashtable{{"children", commands.ToJson()}}));
      commandChain.Entry(new ScenarioCommandLeave(raw));
      return commandChain;
    }

    #endregion
  }
}
