/*
 * Creates RPC commands for this event's tree presents, card-send list, purchases and item making,
 * each built by GenerateCommandAuto from the calling method's MethodInfo plus its arguments. Buy
 * takes an int type, SendPresent a card id and Make a JsonDictionary of item quantities. The count
 * and list getters take none.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;
using Or.Serialization;

namespace Brirezo.Commands {
  public class Event15121101: Command {
    public static RpcCommand Get() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetTreePresentCount() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetTreePresent() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand Buy( int type ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), type ); }
    public static RpcCommand GetSendCardCount() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetSendCardList() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand SendPresent( int cardId ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), cardId ); }
    public static RpcCommand Make( JsonDictionary itemQuantities ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), itemQuantities); }
  }
}
