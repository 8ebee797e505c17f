/*
 * Builds a scenario command list into one chain with a fresh ScenarioCommandBuilder and queues it
 * through the base Entry; only entries up to the first next are built.
 */
using Or.Serialization;
using Brirezo.Scenario.Core;
using Brirezo.Scenario.Commands;

namespace Brirezo.Scenario
{
  public class ScenarioCommandManager : CommandManager
  {
    #region Public Variables
    
    public bool isPlaySpecialVoice10349001;

    #endregion
    
    #region Public Functions

    /// <summary>
    /// コマンド作成.
    /// </summary>
    /// <param name="commandsJson">Json.</param>
    public void Build(JsonCollection commandsJson)
    {
      var builder = new ScenarioCommandBuilder();
      var commands = builder.BuildCommands(commandsJson);
      Entry(commands);
    }

    #endregion
  }
}
