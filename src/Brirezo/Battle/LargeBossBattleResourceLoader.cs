/*
 * Prepares sprite load requests for a large boss battle. AddLoadUri hands right-side units and
 * non-boss battles to the base loader. For a left-side boss unit it asks GetMotionImageUris for
 * one image URI per motion, and motion names may be prefixed by the sorted live slots of left
 * units. It then takes frame count and loop flag from the unit's job animation master row. Each
 * new URI is recorded in both inherited dictionaries, m_loadedInfos and m_loadableInfos, so a URI
 * already queued or already in the sprite cache is not requested again.
 */
using System.Collections.Generic;
using Brirezo.Models;
using Brirezo.Queries;
using Brirezo.Services;
using Or.DI;
using SpritePack = Brirezo.SpriteCache.SpritePack;
using MasterService = Brirezo.Services.MasterService;

namespace Brirezo.Battle
{
    public class LargeBossBattleResourceLoader : BattleResourceLoader
    {
        private LargeBossBattleEngine m_battleEngine;
        /// <summary>
        /// Motions skipped for the boss; LargeBossBattleUnit plays idle in place of damage, so no
        /// damage sheet is loaded here.
        /// </summary>
        private string[] m_ignoreMotionNames = new string[] {
            "damage"
        };

        public LargeBossBattleEngine battleEngine
        {
            get { return m_battleEngine != null ? m_battleEngine : m_battleEngine = UnityEngine.Object.FindObjectOfType<LargeBossBattleEngine>(); }
        }

        #region override

        public override void AddLoadUri(Unit unit, string side, string[] motionNames)
        {
            if (unit.cardId == 0)
            {
                return;
            }
            if (!battleEngine.isBoss || side == "right")
            {
                base.AddLoadUri(unit, side, motionNames);
                return;
            }

            // Master row for the unit's job; its animations list supplies the frames and loop flag
            // for each motion key.
            var jobAnimations = Container.Get<MasterService>().Get<JobAnimations>()
                .rows.Find(i => i.jobId == (int)unit.jobId);

            var sprites = Container.Get<SpriteCacheService>();
            var motionImageUris = GetMotionImageUris(unit, side, motionNames);
            foreach(var motionName in motionImageUris.Keys)
            {
                if (System.Array.Find(m_ignoreMotionNames, i => i == motionName) != null)
                {
                    continue;
                }

                string uri = motionImageUris[motionName];
                if (m_loadedInfos.ContainsKey(uri) || sprites.Contains(uri))
                {
                    continue;
                }
                string jobAnimationKey = string.Empty;
                // Keys that hold "death" after their first character, such as image names from the
                // death branch of GetMotionImageUris, share the job's death animation entry; a key
                // equal to "death" goes through the normal mapping.
                if (motionName.IndexOf("death") > 0)
                {
                    jobAnimationKey = MotionFactory.MotionNameToJobAnimationKey("death");
                }
                else
                {
                    jobAnimationKey = MotionFactory.MotionNameToJobAnimationKey(motionName);
                }
                var animationInfo = jobAnimations.animations.Find(i => i.key == jobAnimationKey);
                var type = LoadType.EXTERNAL_PALETTE;
                // Only the left side is flipped here, and even there death, attack and idle keep
                // their drawn orientation.
                var flip = side == "left";
                if (flip && (jobAnimationKey == "death" || jobAnimationKey == "attack" || jobAnimationKey == "idle"))
                {
                    flip = false;
                }
                var info = new LoadInfo(
                    type,
                    animationInfo.frames,
                    animationInfo.loop,
                    flip
                );
                m_loadedInfos.Add(uri, info);
                m_loadableInfos.Add(uri, info);
            }
        }

        #endregion

        #region private

        private Dictionary<string, string> GetMotionImageUris(Unit unit, string side, string[] motionNames)
        {
            // Live slots are computed once per call from all left units, so every motion name in
            // this batch gets the same slot prefix.
            var units = battleEngine.unitManager.GetAll("left");
            var slots = LargeBossHelper.GetLiveSlots(units);
            var uris = new Dictionary<string, string>();

            System.Array.ForEach(motionNames, motionName =>
            {
                if (!uris.ContainsKey(motionName))
                {
                    if (motionName == "death")
                    {
                        foreach(var image in unit.images)
                        {
                            if (image.IndexOf("death") >= 0)
                            {
                                var death = image;
                                uris.Add(death, MotionFactory.GetMotionImageUri(unit, side, death));
                            }
                        }
                    }
                    else
                    {
                        var motion = LargeBossHelper.GenerateMotionName(motionName, slots, unit);
                        uris.Add(motionName, MotionFactory.GetMotionImageUri(unit, side, motion));
                    }
                }
            });
            return uris;
        }

        #endregion
    }
}
