/*
 * Builds RpcCommand objects for gacha calls. Each method hands MethodBase.GetCurrentMethod, and
 * for Select the selectId, to the inherited GenerateCommandAuto. Draw is the only one that adds
 * behaviour: a success handler that looks up the draw price in master data and reports it as a
 * magic spend.
 */
using System.Reflection;
using UnityEngine;
using Or;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Queries;
using Brirezo.Services;
using DI = Or.DI;

namespace Brirezo.Commands {
	public class Gacha : Command {
		public static RpcCommand Draw(int effectType=0)
		{
			RpcCommand command = GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
			// += adds this handler alongside any the command already holds, unlike the = used by
			// the event Buy factories.
			command.onSucceed += delegate ( JsonObject result ) {
				MasterService master = DI.Container.Get<MasterService> ();
				// The price is read from master data when the draw succeeds, not when the command
				// is built, and the reply is not inspected. For example, if gachaMagic is 100,
				// each successful Draw command reports 100.
				int spend = master.Get<GachaMagics>().gachaMagic;
				MetapsService metaps = DI.Container.Get<MetapsService> ();
				metaps.TrackSpend ("gacha", "draw:magic", spend);
			};
			return command;
		}
		
		/// <summary>
		/// No success handler is attached here, so free draws report no spend.
		/// </summary>
		public static RpcCommand DrawFree(int effectType=0)
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		}
		
		public static RpcCommand CanDrawFree()
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// selectId is the only value forwarded.
		/// </summary>
		public static RpcCommand Select(int selectId)
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod(), selectId);
		}
		
		public static RpcCommand Cancel()
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		}
		
		public static RpcCommand Exists()
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		}

		public static RpcCommand GetDrawn()
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		}
		
		public static RpcCommand GetDrawnInfo()
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		}
		
		public static RpcCommand Redraw()
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		}

		public static RpcCommand GetLooks()
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		}
	}
}
