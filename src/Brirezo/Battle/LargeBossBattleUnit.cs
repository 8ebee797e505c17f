/*
 * Plays a boss motion by turning the requested name into a sprite name through GenerateMotionName,
 * which may prefix it with the slots of left units that are live right now. It then plays that
 * sprite from the cache on the charaboard, and a sprite not yet cached is silently skipped.
 */
using System;
using Brirezo.Services;
using Brirezo.Models;
using UnityEngine;
using Or.DI;
using SpritePack = Brirezo.SpriteCache.SpritePack;

namespace Brirezo.Battle
{
    public class LargeBossBattleUnit : BattleUnit
    {
        private LargeBossUnitManager m_manager;

        public void Initialize(LargeBossUnitManager manager, Unit model)
        {
            base.Initialize(model);
            m_manager = manager;
        }

        public override void PlayMotion(string motionName, int offset = 0)
        {
            // Death is final: once it is the current motion, no later request replaces it.
            if (currentMotion == "death")
            {
                return;
            }
            // Stored before damage is remapped, so currentMotion reads "damage" while idle frames
            // play.
            currentMotion = motionName;
            if (motionName == "damage")
            {
                motionName = "idle";
            }
            var slots = LargeBossHelper.GetCurrentLiveSlots(m_manager.GetAll("left"));
            var movieName = LargeBossHelper.GenerateMotionName(motionName, slots, model as Models.Unit);
            var imageUri = MotionFactory.GetMotionImageUri(model, side, movieName);
            var sprites = Container.Get<SpriteCacheService>();
            if (!sprites.Contains(imageUri))
            {
                return;
            }
            var sprite = sprites.Get(imageUri);
            if (motionName == "idle")
            {
                // The caller's offset is replaced by a random start frame from 0 to frames minus
                // one.
                offset = UnityEngine.Random.Range(0, sprite.frames);
            }
            charaboard.Play(sprite, offset, model.size);
        }
    }
}
