/*
 * Builds RpcCommand objects for growth-mission calls. Each method passes
 * MethodBase.GetCurrentMethod and its int parameters, in declared order, to the inherited
 * GenerateCommandAuto and returns the result without checks or callbacks.
 */
using System.Reflection;
using UnityEngine;
using Or;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Queries;
using Brirezo.Services;

namespace Brirezo.Commands {
	public class GrowthMission : Command {
		public static RpcCommand NewAttained()
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod());
		}
		
		public static RpcCommand GetSheetsAll()
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod());
		}

		public static RpcCommand GetSheets(int sheetIds)
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), sheetIds);
		}

		public static RpcCommand GetSheet(int sheetId)
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), sheetId);
		}
		
		/// <summary>
		/// sheetId goes before missionId. Both are int, so callers swapping them would not be
		/// caught by the compiler.
		/// </summary>
		public static RpcCommand Confirm(int sheetId, int missionId)
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), sheetId, missionId);
		}
		
		/// <summary>
		/// sheetIds is a single int, forwarded as given.
		/// </summary>
		public static RpcCommand ResetNews(int sheetIds)
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), sheetIds);
		}
	}
}
