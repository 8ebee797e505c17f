/*
 * Static shortcuts that each fetch the RpcService from the DI container and send one quest
 * command. The caller's callback is passed straight through to receive the result.
 */
using Brirezo.Battle;
using Or.Serialization;
using Or.DI;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Commands;


namespace Brirezo.Battle.Helpers
{ 
	public static class QuestAmf
	{
		
		public static void finishAmf(OnRpcResultDelegate amfComp)
		{
			Container.Get<RpcService>().Call(Brirezo.Commands.Quest.Finish(), amfComp);
		}
	
		/// <summary>
		/// The index is forwarded unchanged to Quest.Battle.
		/// </summary>
		public static void battleAmf(int index, OnRpcResultDelegate amfComp)
		{
			var service = Container.Get<RpcService>();
			service.Call(Brirezo.Commands.Quest.Battle(index), amfComp);
		}
		
		public static void startRoundAmf(OnRpcResultDelegate amfComp)
		{
			Container.Get<RpcService>().Call(Brirezo.Commands.Quest.StartRound(), amfComp);
		}
		
		public static void endRoundAmf(OnRpcResultDelegate amfComp)
		{
			Container.Get<RpcService>().Call(Brirezo.Commands.Quest.EndRound(), amfComp);
		}
		
		public static void questGive_Up(OnRpcResultDelegate amfComp)
		{
			Container.Get<RpcService>().Call(Brirezo.Commands.Quest.GiveUp(), amfComp);
		}
	}
}
