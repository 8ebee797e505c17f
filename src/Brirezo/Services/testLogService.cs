using UnityEngine;
using Brirezo.Core;
#if UNITY_IOS
using UnityEngine.iOS;
#endif
using Brirezo.Helpers;
using Or.Serialization;
using Or.DI;
using Brirezo.Constants;
using Brirezo.Services;
using Brirezo.Security;
using Brirezo.Modules;

namespace Brirezo.Services
{
    public sealed class testLogService : MonoBehaviour, IService
    {

    }
}
