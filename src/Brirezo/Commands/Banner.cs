/*
 * GetLoading builds its RpcCommand from its own MethodBase through GenerateCommandAuto.
 */
using System.Reflection;

using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
	public class Banner : Command
	{
		public static Brirezo.Net.RpcCommand GetLoading()
		{
			return GenerateCommandAuto( MethodBase.GetCurrentMethod() );
		}
	}
}
