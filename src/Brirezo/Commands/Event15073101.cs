/*
 * Builds RpcCommand objects for one event's server calls. Each static factory passes
 * GenerateCommandAuto its own MethodBase, taken from GetCurrentMethod, and an object array holding
 * its parameters in declared order; the parameterless factories pass an empty array. The summer
 * event screen sends the results through engine.rpc.CallWait.
 */
using System.Reflection;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
  public class Event15073101 : Brirezo.Core.Command
  {
    public static RpcCommand GetLineup()
    {
      return GenerateCommandAuto(MethodBase.GetCurrentMethod(), new object[] { });
    }

    public static RpcCommand Buy(int shopId, int quantity, JsonDictionary assumedResource)
    {
      return GenerateCommandAuto(MethodBase.GetCurrentMethod(), new object[] { shopId, quantity, assumedResource });
    }

    public static RpcCommand Get()
    {
      return GenerateCommandAuto(MethodBase.GetCurrentMethod(), new object[] { });
    }

    public static RpcCommand Play(int rareId, int bowType)
    {
      return GenerateCommandAuto(MethodBase.GetCurrentMethod(), new object[] { rareId, bowType });
    }

    public static RpcCommand Levelup()
    {
      return GenerateCommandAuto(MethodBase.GetCurrentMethod(), new object[] { });
    }

  }
}
