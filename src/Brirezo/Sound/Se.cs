/*
 * Plays sound effects from the loaded sounds by key, either directly or through the system and
 * dungeon code tables that SystemSoundType maps to keys. Unlike Bgm, nothing is tracked between
 * calls, and Stop without a code stops every effect.
 */
using Brirezo.Types;
using UnityEngine;
using Or.DI;
using Brirezo.Services;
using Brirezo.Helpers;

namespace Brirezo.Sound
{
    /// <summary>
    /// SE
    /// </summary>
    public class Se : Sound
    {
        //--------------------------------------
        // 関数
        //--------------------------------------
        /// <summary>
        /// キーからパスを取得する
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>パス</returns>
        protected override string GetPath(string key)
        {
            return SoundHelper.GetSePath(key);
        }
        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="once">繰り返し抑制</param>
        public void Play(SystemSoundType.Codes code, bool once = true)
        {
            // once is passed unchanged to the string overload, which hands it to the loaded
            // sound's Play.
            Play(SystemSoundType.GetKey(code), once);
        }
        /// <summary>
        /// 地下シーンの再生
        /// </summary>
        /// <param name="code"></param>
        /// <param name="once"></param>
        public void PlayDungeonSE(SystemSoundType.CodesDungeon code, bool once = true)
        {
            Play(SystemSoundType.GetKey_Dungeon(code), once);
        }
        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="key"></param>
        /// <param name="once"></param>
        public void Play(string key = "", bool once = true)
        {
            // As in Bgm, only the part of the path before the first dot names the loaded sound,
            // and an unknown name plays nothing.
            var paths = GetPath(key).Split(new[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
            if (!m_loader.sounds.ContainsKey(paths[0]))
            {
                return;
            }
            m_loader.sounds[paths[0]].Play(once);
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            ApplyToSe(sound => sound.Stop(0F));
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop(string code)
        {
            var path = SoundHelper.GetSePath(code);
            // This overload keeps everything before the last dot instead. For a path with one dot,
            // that matches the name Play looks up; for a path a.b.c it looks up a.b while Play
            // looks up a.
            var codeClear = path.Substring(0, path.LastIndexOf("."));
            if (m_loader.sounds.ContainsKey(codeClear)) {
                m_loader.sounds[codeClear].Stop(0F);
            }
        }
    }
}
