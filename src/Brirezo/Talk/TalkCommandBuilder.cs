/*
 * Turns talk script JSON into command trees. BuildCommands walks the top-level list from a start
 * index into one CommandChain and stops after the first next entry. CreateCommand picks a builder
 * by command_type: grouped commands, a chain with built children, or start/next/finish wrappers
 * that pair the engine call with a fade. Every other type goes to the inherited name-based
 * CreateCommand.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Battle.Helpers;
using Brirezo.Helpers;
using Brirezo.Talk.Commands;
using Brirezo.Talk.Extensions;
using Or.Serialization;

namespace Brirezo.Talk
{
    public class TalkCommandBuilder : CommandBuilder
    {
        public TalkCommandBuilder() { }

        public override Core.Command Build(JsonDictionary raw)
        {
            return this.CreateCommand(raw);
        }

        public Core.Command BuildCommands(JsonCollection raws, int commandStartIndex = 0)
        {
            // The root chain is made from an empty JSON object; the script's commands go in only
            // as entries.
            var commands = new CommandChain((JsonDictionary)Json.Deserialize("{}"));

            for (var i = commandStartIndex; i < raws.Count; ++i)
            {
                var cmd = raws[i];
                var ctype = (string) cmd["command_type"];

                var command = this.CreateCommand((JsonDictionary)cmd, i);
                commands.Entry(command);
                // The next command is entered before the loop stops. For example, [text, next,
                // text] yields a chain of two commands, and the trailing text is not built.
                if (ctype == "next")
                {
                    break;
                }
            }

            return commands;
        }

        Core.Command CreateCommand(JsonDictionary raw, int index = 0)
        {
            Core.Command command = null;

            var type = (string)raw["command_type"];
            switch (type)
            {
                case "commands":
                    command = this.CreateCommands(raw);
                    break;
                case "chain":
                    // Children are built recursively through Build, so a chain can hold further
                    // chains or groups.
                    var commandChain = new CommandChain(raw);

                    // Build and entry child commands in chain.
                    if (raw.ContainsKey("children"))
                    {
                        var children = (JsonCollection)raw["children"];
                        children.ForEach(child =>
                        {
                            commandChain.Entry(this.Build((JsonDictionary)child));
                        });
                    }

                    command = commandChain;
                    break;
                case "start":
                    command = this.CreateCommandStart(raw);
                    break;
                case "next":
                    command = this.CreateCommandNext(raw);
                    break;
                case "finish":
                    command = this.CreateCommandFinish(raw);
                    break;
                default:
                    // Every type not handled above is passed with this name to the inherited
                    // overload.
                    command = this.CreateCommand("Brirezo.Talk.Commands.TalkCommand", raw);
                    break;
            }

            // If a builder returned null, a second name is tried. A CommandWait is the last
            // resort, and it finishes at once when its m_frameMax is zero.
            return command ?? this.CreateCommand("Brirezo.Talk.Commands.Command", raw) ?? new CommandWait(raw);
        }

        void CreateRestoreBgmCommand(JsonCollection commandsJson, CommandChain targetCommands)
        {
            // Only the first bgm entry is built; any later ones are ignored.
            foreach (var command in commandsJson)
            {
                if ((string)command["command_type"] == "bgm")
                {
                    targetCommands.Entry(this.CreateCommand((JsonDictionary)command));
                    break;
                }
            }
        }

        Core.Command CreateCommandStart(JsonDictionary raw)
        {
            // The fade JSON derived from this command's own data becomes the only child of a
            // commands group.
            var commands = new List<object>
            {
                JsonHelper.CreateFadeCommandJson(raw),
            };

            var commandChain = new CommandChain(new Hashtable { { "command_type", "chain" } }.ToJson());
            // The fade group is entered ahead of TalkCommandStart, which calls the engine's
            // CommandStart.
            commandChain.Entry(this.CreateCommands(new Hashtable { { "children", commands.ToJson() } }));
            commandChain.Entry(new TalkCommandStart(raw));

            return commandChain;
        }

        Core.Command CreateCommandNext(JsonDictionary raw)
        {
            var commands = new List<object>
            {
                JsonHelper.CreateFadeCommandJson(raw),
            };

            var commandChain = new CommandChain(new Hashtable { { "command_type", "chain" } }.ToJson());
            // The fade group is entered ahead of TalkCommandNext, which passes the next value to
            // the engine.
            commandChain.Entry(this.CreateCommands(new Hashtable { { "children", commands.ToJson() } }));
            commandChain.Entry(new TalkCommandNext(raw));

            return commandChain;
        }

        Core.Command CreateCommandFinish(JsonDictionary raw)
        {
            var commands = new List<object>
            {
                JsonHelper.CreateFadeCommandJson(raw),
            };

            var commandChain = new CommandChain(new Hashtable { { "command_type", "chain" } }.ToJson());
            // Unlike start and next, the engine-call command is entered before the fade group
            // here.
            commandChain.Entry(new TalkCommandFinish(raw));
            commandChain.Entry(this.CreateCommands(new Hashtable { { "children", commands.ToJson() } }));

            return commandChain;
        }
    }
}
