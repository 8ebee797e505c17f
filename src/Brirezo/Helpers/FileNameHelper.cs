using Brirezo.Services;
using Brirezo.Types;

namespace Brirezo.Helpers
{
    /// <summary>
    /// アセットファイル名のヘルパークラス
    /// </summary>
    public static class FileNameHelper
    {
        /// <summary>
        /// iOS動画ファイル取得
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetiOSMovie(string fileName)
        {
            // Always appends the all-ages suffix, whatever the age setting; for example "intro"
            // becomes "intro_everyone".
            return fileName + "_everyone";
        }
    }
}
