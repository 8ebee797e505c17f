/*
 * Builds event RPC commands through GenerateCommandAuto: GetLooks forwards its viewType string,
 * and Confirm takes no arguments.
 */
using System;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands {
  public class Event: Command {
    public static RpcCommand GetLooks( String viewType ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), viewType); }
    public static RpcCommand Confirm() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
  }
}
