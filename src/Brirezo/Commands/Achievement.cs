/*
 * Each static method passes its own MethodBase to GenerateCommandAuto, so the RpcCommand it
 * returns is built from that method through reflection. This keeps the command tied to the calling
 * method's identity.
 */
using System.Reflection;

using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
	public class Achievement : Command
	{
		public static RpcCommand HasNews()
        {
            return GenerateCommandAuto(MethodBase.GetCurrentMethod());
        }

		public static RpcCommand GetAll()
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod());
		}
		public static RpcCommand OnWaitingVoice()
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod());
		}
	}
}
