using System.Reflection;
using UnityEngine;
using Or;
using Or.App;
using Or.Assets;
using Or.Audio;
using Or.Device;
using Or.Di;
using Or.Network;
using Or.Network.Protobuf.Brirezo;
using Or.Resource;
using Or.Serialization;
using Or.Service;
using Map2Class;
using TextLocation;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Queries;
using Brirezo.UI;
using Brirezo.Services;
using Brirezo.Entities;
using Effect = Brirezo.Models.Effect;
using EffectAnimation = Brirezo.Models.EffectAnimation;
using EffectExplosion = Brirezo.Models.EffectExplosion;
using EffectCombine = Brirezo.Models.EffectCombine;

namespace Brirezo.Commands {
	/// <summary>
	/// Builds server calls for growth mission sheets.
	/// </summary>
	public class GrowthMission : Command {
		public static RpcCommand NewAttained()
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod());
		}
		
		public static RpcCommand GetSheetsAll()
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// Despite the plural name, the parameter is a single int and is sent as one value.
		/// </summary>
		public static RpcCommand GetSheets(int sheetIds)
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), sheetIds);
		}

		public static RpcCommand GetSheet(int sheetId)
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), sheetId);
		}
		
		/// <summary>
		/// The sheetId and missionId must be sent in this order.
		/// </summary>
		public static RpcCommand Confirm(int sheetId, int missionId)
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), sheetId, missionId);
		}
		
		/// <summary>
		/// Takes a single int in the same way as GetSheets.
		/// </summary>
		public static RpcCommand ResetNews(int sheetIds)
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), sheetIds);
		}
	}
}
