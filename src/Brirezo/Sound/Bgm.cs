/*
 * Plays one background track at a time from the sounds already loaded by the base Sound class,
 * looked up by the first dot-separated segment of the path SoundHelper gives for a key. A request
 * for the track already playing is ignored, and an unknown name leaves the current track playing;
 * otherwise the current track is stopped and the new one started. The last requested key is kept
 * for rePlay. A nesting counter lowers the playing track to 0.75 volume while any Duck call is
 * unmatched by UnDuck.
 */
using Brirezo.Types;
using UnityEngine;
using Or.DI;
using Brirezo.Services;
using Brirezo.Helpers;

namespace Brirezo.Sound
{
    /// <summary>
    /// BGM
    /// </summary>
    public class Bgm : Sound
    {
        //======================================================================
        // Field
        //======================================================================
        /// <summary>再生中のサウンド</summary>
        private SoundWrapper m_playingTarget;
        /// <summary>ダッキング回数</summary>
        private int m_duckingCount;
        /// <summary>
        /// Key of the last Play or PlayMypageBGM request, stored even when that request played
        /// nothing; rePlay uses it.
        /// </summary>
        private string playedBGMname = string.Empty;
        //======================================================================
        // Function
        //======================================================================
        /// <summary>
        /// キーからパスを取得する
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>パス</returns>
        protected override string GetPath(string key)
        {
            return SoundHelper.GetBgmPath(key);
        }
        /// <summary>
        /// マイページのBGMを再生
        /// </summary>
        public void PlayMypageBGM()
        {
            var soundService = Container.Get<SoundService>();
            string key = string.Empty;

            // The key comes from SoundService, and the service's BGM name is set to mypage. While
            // BgmName reads mypage, Play leaves that name unchanged.
            key = soundService.getTopPageBGM();
            soundService.setBgmName("mypage");

            playedBGMname = key;

            // Only the part before the first dot names the loaded sound, so a path a.b looks up a.
            var paths = GetPath(key).Split(new[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);

            if (m_playingTarget != null)
            {
                if (m_playingTarget.name == paths[0])
                {
                    return;
                }
            }
            if (!m_loader.sounds.ContainsKey(paths[0]))
            {
                return;
            }
            Stop();
            m_playingTarget = m_loader.sounds[paths[0]];
            // A track started while ducking is active picks up the lowered volume at once.
            if (m_duckingCount > 0) m_playingTarget.DuckVolume = 0.75F;
            m_playingTarget.Play(false, 0F, 0F);
        }

        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="once">繰返し回避</param>
        /// <param name="fadeInTime">フェードイン時間</param>
        /// <param name="fadeOutTime">フェードアウト時間</param>
        public void Play(string key = "", bool once = false, float fadeInTime = 0F, float fadeOutTime = 0F)
        {
            var soundService = Container.Get<SoundService>();
            var paths = GetPath(key).Split(new[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
            // Records the requested key first, so a repeated or unknown request still updates what
            // rePlay will use.
            if ( soundService.BgmName != "mypage" ) soundService.setBgmName(key);
            playedBGMname = key;

            if (null != m_playingTarget)
            {
                if (m_playingTarget.name == paths[0])
                {
                    return;
                }
            }
            if (!m_loader.sounds.ContainsKey(paths[0]))
            {
                return;
            }
            Stop();
            m_playingTarget = m_loader.sounds[paths[0]];
            if (m_duckingCount > 0) m_playingTarget.DuckVolume = 0.75F;
            m_playingTarget.Play(once, fadeInTime, fadeOutTime);
        }
        public void rePlay()
        {
            // Replays the last key. If that track is still the playing one, Play returns without
            // restarting it.
            Play(playedBGMname, false, 0.0f, 0.0f);
        }

        /// <summary>
        /// ポーズ
        /// </summary>
        /// <param name="fadeOutTime">フェードアウト時間</param>
        public void Pause(float fadeOutTime = 0F)
        {
            if (null != m_playingTarget)
            {
                m_playingTarget.Pause(fadeOutTime);
            }
        }
        /// <summary>
        /// リジューム
        /// </summary>
        /// <param name="fadeInTime">フェードイン時間</param>
        public void Resume(float fadeInTime = 0F)
        {
            if (null != m_playingTarget)
            {
                m_playingTarget.Resume(fadeInTime);
            }
        }
        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            // Stops every BGM through the base class, not only the tracked one. It also resets the
            // tracked sound's duck volume, so that sound is at full volume when played again.
            ApplyToBgm(sound => sound.Stop(0F));
            if (null != m_playingTarget) m_playingTarget.DuckVolume = 1F;
            m_playingTarget = null;
        }
        /// <summary>
        /// ダッキング
        /// </summary>
        public void Duck()
        {
            // Only the first of nested Duck calls and the matching last UnDuck change the volume.
            // For example, Duck, Duck, UnDuck keeps 0.75, and a second UnDuck restores 1.
            m_duckingCount++;
            if (m_duckingCount == 1 && null != m_playingTarget)
            {
                m_playingTarget.DuckVolume = 0.75F;
            }
        }
        /// <summary>
        /// ダッキング解除
        /// </summary>
        public void UnDuck()
        {
            // The count is not clamped, so an UnDuck without a matching Duck takes it below zero.
            // Later Duck calls must then bring it back up to 1 before the volume drops.
            m_duckingCount--;
            if (m_duckingCount == 0 && null != m_playingTarget)
            {
                m_playingTarget.DuckVolume = 1F;
            }
        }
    }
}
