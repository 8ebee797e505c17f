/*
 * Sends the raid-boss player-skill request with the skill id and the turn index at which it is
 * invoked. The response reloads units from "units" and rebuilds the battle commands from "turns".
 * It then re-enables interaction on the Engine, passes the whole result to the callback and
 * finishes.
 */
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using System;

namespace Brirezo.Battle.InnerCommands
{
	/// <summary>
	/// レイドボス必殺
	/// </summary>
	public class CommandLargeBossPlayerSkill : Core.Command
	{
		private readonly int m_playerSkillId;
		private readonly int m_invokeTurnIndex;
		private readonly System.Action< JsonObject > m_onComplete;

		public CommandLargeBossPlayerSkill(int playerSkillId, int invokeTurnIndex, System.Action< JsonObject > onComplete) : base()
		{
			m_playerSkillId = playerSkillId;
			m_invokeTurnIndex = invokeTurnIndex;
			m_onComplete = onComplete;
		}

		protected override void OnInitialize()
		{
			var rpcService = Container.Get<RpcService> ();

			// The command stays unfinished until this response callback runs.
			rpcService.Call (LargeBoss.PlayerSkill (m_playerSkillId, m_invokeTurnIndex), (result) =>
			{
				engine.unitManager.Reload(((JsonCollection)result["units"]));
				engine.battleCommandManager.Build((JsonDictionary)result["turns"]);
				var engineView = Container.Get<Engine>();
				engineView.interactable = true;
				// The callback is invoked without a null check and runs before Finish, so the
				// caller must pass one.
				m_onComplete(result);
				Finish();
			});
		}
	}
}
