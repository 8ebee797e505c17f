/*
 * Maps a SavedataType to a display name, where enum value 1 gives the first entry.
 */
namespace Brirezo.Types
{
    public static class SavedataName
    {
        private static string[] SAVEDATA_NAMES = {
            "ファイルA", "ファイルB",
        };
        public static string GetName (SavedataType type)
        {
            return SAVEDATA_NAMES [(int)type - 1];
        }
    }
}
