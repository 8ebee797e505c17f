/*
 * Builds two RpcCommand objects for an event, handing MethodBase.GetCurrentMethod to the inherited
 * GenerateCommandAuto. HangDownOil also forwards its quantity unchecked.
 */
using System.Reflection;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Queries;
using Brirezo.Services;
using Or;
using Or.Serialization;

namespace Brirezo.Commands {
    public class Event16120901 : Command {
        public static RpcCommand Get()
        {
            return GenerateCommandAuto (MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand HangDownOil(int quantity)
        {
            return GenerateCommandAuto (MethodBase.GetCurrentMethod (), quantity);
        }
    }
}
