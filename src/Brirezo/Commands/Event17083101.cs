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
    /// Builds server calls for a message and present event.
    /// </summary>
    public class Event17083101 : Command {
        public static RpcCommand SaveEnterLog()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        public static RpcCommand Get()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// Sends no arguments, so the server must track which message has finished.
        /// </summary>
        public static RpcCommand MessageFinish()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// Nothing on the client prevents calling this repeatedly.
        /// </summary>
        public static RpcCommand GetSpecialPresent()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }
    }
}
