/*
 * Defines only the LogFilter enum: ALL plus one value per log level.
 */
namespace Brirezo.Core
{
    /// <summary>
    /// ログ表示. ログの種類で絞り込むフィルタを持つ.
    /// </summary>
    public static class LoggerGUI
    {
        public enum LogFilter
        {
            ALL,
            LOG,
            WARNING,
            ERROR,
        }
    }
}
