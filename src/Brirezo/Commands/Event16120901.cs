using System.Reflection;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Queries;
using Brirezo.UI;
using Brirezo.Services;
using Brirezo.Entities;
using Or;
using Or.App;
using Or.Assets;
using Or.Audio;
using Or.Device;
using Or.Di;
using Or.Network;
using Or.Network.Protobuf.Brirezo;
using Or.Resource;
using Or.Serialization;
using Or.Service;
using Map2Class;
using TextLocation;
using Effect = Brirezo.Models.Effect;
using EffectAnimation = Brirezo.Models.EffectAnimation;
using EffectExplosion = Brirezo.Models.EffectExplosion;
using EffectCombine = Brirezo.Models.EffectCombine;

namespace Brirezo.Commands {
    /// <summary>
    /// Builds server calls for an oil event. Only the unqualified MethodBase is used, made
    /// available through using System.Reflection.
    /// </summary>
    public class Event16120901 : Command {
        public static RpcCommand Get()
        {
            return GenerateCommandAuto (MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// The quantity is sent unchecked, so zero or negative values reach the server as they are.
        /// </summary>
        public static RpcCommand HangDownOil(int quantity)
        {
            return GenerateCommandAuto (MethodBase.GetCurrentMethod (), quantity);
        }
    }
}
