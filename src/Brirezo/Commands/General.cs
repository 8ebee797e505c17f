/*
 * Three parameterless factories for general app calls. Each command carries only its method's
 * reflection info from MethodBase.GetCurrentMethod, handed to the inherited GenerateCommandAuto
 * and returned unchanged.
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
	public class General : Command {
		public static RpcCommand AppInit()
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		}
		
		public static RpcCommand Top()
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		}

		public static RpcCommand GetMaintenanceNotification()
		{
			return GenerateCommandAuto(System.Reflection.MethodBase.GetCurrentMethod());
		
		}
	}
}
