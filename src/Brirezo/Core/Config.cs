using UnityEngine;
using Brirezo.Services;
using Brirezo.Types;

namespace Brirezo.Core
{
    /// <summary>
    /// 設定情報クラス.
    /// </summary>
    public class Config
    {
    }
}
