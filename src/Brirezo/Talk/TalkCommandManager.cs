/*
 * Builds the whole talk script from its JSON list, starting at index 0, and enters the resulting
 * root chain into the inherited command manager.
 */
using Or.Serialization;

namespace Brirezo.Talk
{
    public class TalkCommandManager : CommandManager
    {
        public TalkCommandManager() { }

        public void Build(JsonCollection commandsJson)
        {
            var builder = new TalkCommandBuilder();
            var commands = builder.BuildCommands(commandsJson);
            this.Entry(commands);
        }
    }
}
