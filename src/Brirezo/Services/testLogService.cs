using UnityEngine;
using Brirezo.Core;
#if UNITY_IOS
#endif
using Brirezo.Helpers;
using Or.Serialization;
using Or.DI;
using Brirezo.Services;
using Brirezo.Security;

namespace Brirezo.Services
{
    public sealed class testLogService : MonoBehaviour, IService
    {

    }
}
