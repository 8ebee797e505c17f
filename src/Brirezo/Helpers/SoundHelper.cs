/*
 * Builds .mp3 paths relative to fixed sound folders for character voices, BGM and sound effects.
 * For BGM, SoundService decides whether the event folder or the normal one is used.
 */
using Brirezo.Services;


namespace Brirezo.Helpers
{
    public static class SoundHelper
    {
	public static string GetCharaVoicePath(string charaId, string voiceName )
	{
		var path = string.Format( "CharactersVoice/{0}/{1}.mp3",
		                         charaId, voiceName );
		
		return path;
	}

    	public static string GetCharaVoicePath(int charaId, string voiceName )
    	{
    		// An int id is formatted as its decimal text, so 12 and "hello" give
    		// "CharactersVoice/12/hello.mp3".
    		var path = string.Format( "CharactersVoice/{0}/{1}.mp3",
    		                         charaId, voiceName );

    		return path;
    	}

        public static string GetBgmPath(string bgmName)
        {
            // イベントBGMか？
            bool isEventBGM = false;

            // The service is resolved from Or.DI.Container on every call.
            SoundService sndServ = Or.DI.Container.Get<SoundService>();
            isEventBGM = sndServ.isEventBGM(bgmName);

            if ( isEventBGM )
            {
                // イベントBGM
                return GetEventBgmPath( bgmName );
            }
            else
            { 
                // 通常BGM
                var path = string.Format("Sounds/BGM/{0}.mp3", bgmName);
                return path;
            }
        }

        public static string GetEventBgmPath(string bgmName)
        {
            // The name is used both as folder and file, so "x" gives "Sounds/BGMEvent/x/x.mp3".
            var path = string.Format("Sounds/BGMEvent/{0}/{0}.mp3", bgmName );
            return path;
       }

        public static string GetSePath(string seId)
        {
            var path = string.Format("Sounds/SE/{0}.mp3", seId);
            return path;
        }
    }

}
