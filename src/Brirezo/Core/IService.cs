namespace Brirezo.Core
{
    /// <summary>
    /// サービスであることを示すインターフェース.
    /// </summary>
    public interface IService
    {
    }
}
