/*
 * Keeps one root CommandTurns built from battle JSON in the command list and routes pause and
 * resume calls to it. While the root reports isTriggered, which is treated as the final turn,
 * LazyPause queues pause callbacks, and the next Build replays them onto the new root. Pause does
 * not wait: it registers a fresh empty CommandTurns as the root and pauses that.
 */
using System;
using System.Collections.Generic;
using Or.Serialization;
using Brirezo.Battle.Commands;

namespace Brirezo.Battle
{
    public class BattleCommandManager : CommandManager
    {
        protected CommandTurns m_rootCommand;
        private List<Action> m_stackPauseActions;

        public int currentTurnIndex
        {
            get
            {
                // Adds one while the battle is active, so currentTurn 2 with isActivateBattle set
                // gives 3.
                return m_rootCommand.currentTurn + (m_rootCommand.isActivateBattle ? 1 : 0);
            }
        }

        private bool m_isFinalTurn { get { return m_rootCommand.isTriggered; } }

        public BattleCommandManager()
            : base()
        {
            m_stackPauseActions = new List<Action>();
        }

        protected override void OnDispose()
        {
            m_rootCommand = null;
        }

        public void Build(JsonDictionary command, JsonCollection stopTurns = null)
        {
            var builder = new BattleCommandBuilder();
            m_rootCommand = (CommandTurns)builder.Build(command, stopTurns);
            Entry(m_rootCommand);

            // Queued pauses are applied after the new root is registered and then cleared, so each
            // one reaches exactly one root.
            m_stackPauseActions.ForEach(i => m_rootCommand.Pause(i));
            m_stackPauseActions.Clear();
        }

        public void LazyPause(Action onPaused = null)
        {
            // During the final turn the pause is held until Build creates the next root.
            if (m_isFinalTurn)
            {
                m_stackPauseActions.Add(onPaused);
            }
            else
            {
                m_rootCommand.Pause(onPaused);
            }
        }

        public void Pause(Action onPaused = null)
        {
            // 禁忌コードです。結構危険なことやっています。ここに来るまでにエラーしそうならコメントアウトして死に物狂いで二重処理を潰してください
            if (m_isFinalTurn && !m_rootCommand.isPause)
            {
                // The new empty root is added next to the old one; the old root stays in the
                // command list until it finishes on its own.
                m_rootCommand = new CommandTurns((JsonDictionary)Json.Deserialize(@"{}"), null);
                Entry(m_rootCommand);
            }
            m_rootCommand.Pause(onPaused);
        }

        public void Resume()
        {
            m_rootCommand.Resume();
        }
    }
}
