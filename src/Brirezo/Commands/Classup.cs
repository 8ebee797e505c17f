/*
 * Builds the two class-up RPC commands: both pass the card's Int64 sequence id first, and classup
 * also passes an Int32 item id, through GenerateCommandAuto with the calling method's MethodInfo.
 */
using System;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
  public class Classup : Command
  {
    public static Brirezo.Net.RpcCommand GetCost( Int64 cardSeqId ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), cardSeqId ); }
    public static Brirezo.Net.RpcCommand classup( Int64 cardSeqId, Int32 itemId) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), cardSeqId, itemId); }
  }
}
