/*
 * Builds RPC commands to read, save and load deck snapshots through GenerateCommandAuto. The
 * optional flags default to false and are always forwarded, so Load(3) passes 3, false, false.
 */
using System;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands {
  public class DecksSnapshot: Command {
    public static Brirezo.Net.RpcCommand GetStatus( Boolean hasEquipment=false ) { return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), hasEquipment); }
    public static Brirezo.Net.RpcCommand Save( Int32 snapshotId ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), snapshotId ); }
    public static Brirezo.Net.RpcCommand Load( Int32 snapshotId, Boolean hasEquipment=false, Boolean isDeepRevert=false ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), snapshotId, hasEquipment, isDeepRevert ); }
  }
}
