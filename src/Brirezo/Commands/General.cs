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
	/// Builds the start-up and status server calls.
	/// </summary>
	public class General : Command {
		/// <summary>
		/// Sends no arguments, so any state comes from the session or the command layer.
		/// </summary>
		public static RpcCommand AppInit()
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		}
		
		public static RpcCommand Top()
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		}

		/// <summary>
		/// Needs no arguments and returns whatever notice the server holds.
		/// </summary>
		public static RpcCommand GetMaintenanceNotification()
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		
		}
	}
}
