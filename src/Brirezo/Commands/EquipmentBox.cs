/*
 * Creates RPC commands for the equipment box by forwarding each method's MethodInfo and arguments
 * to GenerateCommandAuto. GetEquipmentsAtPart always passes its part and both flags, and the flags
 * default to false.
 */
using System;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands {
  public class EquipmentBox : Command {
    public static RpcCommand GetEquipmentsAtPart( Int32 part, Boolean confirmed=false, Boolean includeEquiped=false ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), part, confirmed, includeEquiped ); }
    /// <summary>
    /// Sale takes Int32 sequence ids while Lock and Unlock take Int64, so callers must supply the
    /// matching array type.
    /// </summary>
    public static RpcCommand Sale( Int32[] equipment_seq_ids ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), equipment_seq_ids ); }
    public static RpcCommand GetAvailableEquipments( long cardSeqId ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), cardSeqId ); }
    public static RpcCommand Lock( Int64[] equipmentSeqIds ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), equipmentSeqIds ); }
    public static RpcCommand Unlock( Int64[] equipmentSeqIds ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), equipmentSeqIds ); }
  }
}
