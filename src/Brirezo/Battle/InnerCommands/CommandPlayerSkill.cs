/*
 * Sends a player-skill request to the quest endpoint, or to the dungeon endpoint when the flag is
 * set. Either way, the response reloads the units, rebuilds the battle commands from "turns" and
 * re-enables interaction on the Engine. It then calls the completion callback, which takes no
 * arguments, and finishes the command.
 */
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Commands;
using Or.Serialization;
using System;
using Brirezo.Core;
using Or.DI;

namespace Brirezo.Battle.InnerCommands
{
	/// <summary>
	/// プレイヤースキル
	/// </summary>
	public class CommandPlayerSkill : Core.Command
	{
		private readonly int m_playerSkillId;
		private readonly int m_invokeTurnIndex;
		private readonly System.Action m_onComplete;
		private readonly bool m_isDungeon;

		public CommandPlayerSkill(int playerSkillId, int invokeTurnIndex, System.Action onComplete, bool _isDungeon = false) : base()
		{
			m_playerSkillId = playerSkillId;
			m_invokeTurnIndex = invokeTurnIndex;
			m_onComplete = onComplete;
			m_isDungeon = _isDungeon;
		}

		protected override void OnInitialize()
		{

			var rpcService = Container.Get<RpcService> ();

			// The two branches differ only in which request is sent; their response handling is
			// identical.
			if (!m_isDungeon)
			{
				rpcService.Call(Quest.PlayerSkill(m_playerSkillId, m_invokeTurnIndex), (result) =>
				{
					engine.unitManager.Reload(((JsonCollection)result["units"]));
					engine.battleCommandManager.Build((JsonDictionary)result["turns"]);
					var engineView = Container.Get<Engine>();
					engineView.interactable = true;
					// The callback is called without a null check, so callers must always supply
					// one.
					m_onComplete();
					Finish();
				});
			}else
			{
				rpcService.Call(Brirezo.Commands.Dungeon.PlayerSkill(m_playerSkillId, m_invokeTurnIndex), (result) =>
				{
					engine.unitManager.Reload(((JsonCollection)result["units"]));
					engine.battleCommandManager.Build((JsonDictionary)result["turns"]);
					var engineView = Container.Get<Engine>();
					engineView.interactable = true;
					m_onComplete();
					Finish();
				});
			}


		}
	}
}
