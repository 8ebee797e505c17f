/*
 * Builds the background-music player RPC commands: each method forwards its MethodInfo and any
 * argument to GenerateCommandAuto, and Update passes its file name string as its only argument.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands {
  public class BgmPlayer: Command {
    public static Brirezo.Net.RpcCommand GetBgmList() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static Brirezo.Net.RpcCommand GetStatus() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static Brirezo.Net.RpcCommand Update( string bgm_file_name ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), bgm_file_name ); }
    public static Brirezo.Net.RpcCommand Reset() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
  }
}
