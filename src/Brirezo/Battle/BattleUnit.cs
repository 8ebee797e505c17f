/*
 * Draws one battle unit as a sprite over a Unit model, and most of its properties read that model
 * directly, so Initialize must run before they are used. Move turns a grid cell into screen
 * coordinates through BattleGridLayout with the unit's height, then adds offset and subtracts the
 * model's center; footPosition adds the center back. Motions come from SpriteCacheService and play
 * on the child CharaBoard, and CharaBoard's completion event is forwarded through
 * CompleteAnimationEvent. Fades and shakes run through iTween, which calls the completion handlers
 * here by their method names.
 */
using UnityEngine;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Components.Battle;
using Brirezo.Battle.Helpers;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.SpriteCache;
using DI = Or.DI;

namespace Brirezo.Battle
{
    public class BattleUnit : AS.Sprite
    {
        public event System.Action CompleteAnimationEvent;
        /// <summary>
        /// Searches the child objects for the board only while none is cached, then reuses it.
        /// </summary>
        public CharaBoard charaboard {
            get {
                if (m_charaboard != null) {
                    return m_charaboard;
                }

                return m_charaboard = GetComponentInChildren<CharaBoard>();
            }
        }
        private CharaBoard m_charaboard;
        
        public Brirezo.Models.Unit model
        {
            get
            {
                return m_model;
            }
        }
        private Brirezo.Models.Unit m_model;

        public int cardId
        {
            get
            {
                return (int)m_model.cardId;
            }
        }

        public int slot
        {
            get
            {
                return (int)m_model.slot;
            }
        }

        public bool isLeader
        {
            get
            {
                return m_model.leader;
            }
        }

        public bool isDeath
        {
            get
            {
                return m_model.isDeath;
            }
        }

        public bool isEscaped
        {
            get
            {
                return m_model.isEscaped;
            }
        }

        public string side
        {
            get
            {
                return m_model.side;

            }
        }

        public string policyName
        {
            get
            {
                return CardHelper.GetPolicy(m_model.policyType);
            }
        }

        public Or.Serialization.JsonCollection features
        {
            get
            {
                return m_model.featrues;
            }
        }

        public Vector3 defaultGridPosition
        {
            get;
            private set;
        }

        public Vector3 gridPosition
        {
            get;
            private set;
        }

        /// <summary>
        /// Adds back the model center that Move subtracts, giving the point the unit stands on.
        /// </summary>
        public Vector3 footPosition
        {
            get
            {
                return calculatedPosition3 + (Vector3)model.center;
            }
        }

        public string currentMotion
        {
            get;
            protected set;
        }

        /// <summary>
        /// Added to every computed position; ResetOffset sets it to zero and moves the unit again.
        /// </summary>
        public Vector3 offset;
        /// <summary>
        /// Move reads this height, so SetHeight must come before Move or Initialize for the height
        /// to affect placement.
        /// </summary>
        private float m_height;
        /// <summary>
        /// Grid position without offset, captured once in Initialize and reused by ResetPosition.
        /// </summary>
        private Vector3 m_defaultPosition;
        public bool isFloorBoss = false;
        public bool isAreaBoss = false;

        public bool isTreasureDrop = false;
        public int TreasureDropRarity = 0;

        public bool isRare
        {
            get
            {
                return m_model.isRare;
            }
        }
        
        /// <summary>
        /// Each call adds another forwarding handler to the board, so calling it twice fires
        /// CompleteAnimationEvent twice. The stored default equals (offset + pos - center) -
        /// offset, which is pos - center.
        /// </summary>
        public virtual void Initialize(Brirezo.Models.Unit model)
        {
            m_model = model;
            charaboard.CompleteAnimationEvent += () =>
            {
                if (CompleteAnimationEvent != null)
                {
                    CompleteAnimationEvent();
                }
            };

            Vector3 vec = BattleGridLayout.SlotToGrid(model.side, (int)model.slot);
            defaultGridPosition = vec;
            Move(vec);
            m_defaultPosition = calculatedPosition3 - offset;
        }

        /// <summary>
        /// Calls the model's Reset and shows the unit again at full opacity in idle; Revive does
        /// the same through the model's Revive.
        /// </summary>
        public void Reset()
        {
            m_model.Reset();
            visible = true;
            alpha = 1f;
            PlayMotion("idle");
        }

        public void Revive()
        {
            m_model.Revive();
            visible = true;
            alpha = 1f;
            PlayMotion("idle");
        }

        /// <summary>
        /// currentMotion changes even when the sheet is not cached and nothing plays. Idle starts
        /// on a random frame from 0 to frames - 1, so units do not animate in step. For example, a
        /// 12-frame idle may start on frame 7. Other motions use the given offset.
        /// </summary>
        public virtual void PlayMotion(string motionName, int offset = 0)
        {
            currentMotion = motionName;
            string uri = MotionFactory.GetMotionImageUri(model, side, motionName);
            var service = DI.Container.Get<SpriteCacheService>();
            if (service.Contains(uri) == false)
            {
                return;
            }
            SpritePack pack = service.Get(uri);
            offset = (motionName == "idle") ? UnityEngine.Random.Range(0, pack.frames) : offset;
            charaboard.Play(pack, offset, model.size);
            TransmigrationFilter.SetFilter(charaboard.animator, (int)model.transmigrationCount);
        }

        /// <summary>
        /// Same as PlayMotion, but starts the sheet through the board's PlayCut.
        /// </summary>
        public virtual void PlayCutMotion(string motionName, int offset = 0)
        {
            currentMotion = motionName;
            string uri = MotionFactory.GetMotionImageUri(model, side, motionName);
            var service = DI.Container.Get<SpriteCacheService>();
            if (service.Contains(uri) == false)
            {
                return;
            }
            SpritePack pack = service.Get(uri);
            offset = (motionName == "idle") ? UnityEngine.Random.Range(0, pack.frames) : offset;
            charaboard.PlayCut(pack, offset, model.size);
            TransmigrationFilter.SetFilter(charaboard.animator, (int)model.transmigrationCount);
        }

        public virtual void CalcLife(long num)
        {
            m_model.CalcLife(num);
        }

        public void SetHeight(float height)
        {
            m_height = height;
        }

        public float GetHeight()
        {
            return m_height;
        }

        /// <summary>
        /// Sets red, green and blue to the same lightness and keeps the current alpha.
        /// </summary>
        public void ChangeLightness(float lightness)
        {
            float alpha = charaboard.color.a;
            charaboard.color = new Color(lightness, lightness, lightness, alpha);
        }

        /// <summary>
        /// Each tint halves the other channels, so "red" gives (1, 0.5, 0.5). Unknown names give
        /// white, and alpha is always kept.
        /// </summary>
        public virtual void ChangeColor(string color = "white")
        {
            Color iColor;
            float alpha = charaboard.color.a;
            switch (color) {
                case "red":
                    iColor = new Color(1, 0.5f, 0.5f, alpha);
                    break;
                case "green":
                    iColor = new Color(0.5f, 1, 0.5f, alpha);
                    break;
                case "blue":
                    iColor = new Color(0.5f, 0.5f, 1, alpha);
                    break;
                case "black":
                    iColor = new Color(0.5f, 0.5f, 0.5f, alpha);
                    break;
                default:
                    iColor = new Color(1, 1, 1, alpha);
                    break;
            }
            charaboard.color = iColor;
        }

        /// <summary>
        /// visible is set before the tween starts, so the alpha rises from its current value while
        /// the unit is already shown.
        /// </summary>
        public void FadeIn(float time = 0.3f)
        {
            if (visible == true) {
                return;
            }

            visible = true;

            iTween.ValueTo(gameObject, iTween.Hash(
                "from", alpha,
                "to", 1f,
                "time", time,
                "onupdate", "OnFadeUpdate",
                "oncomplete", "OnFadeComplete",
                "oncompleteparams", true
            ));
        }

        /// <summary>
        /// The unit stays visible during the tween and is hidden only when OnFadeComplete receives
        /// false.
        /// </summary>
        public void FadeOut(float time = 0.3f)
        {
            if (visible == false) {
                return;
            }

            iTween.ValueTo(gameObject, iTween.Hash(
                "from", alpha,
                "to", 0f,
                "time", time,
                "onupdate", "OnFadeUpdate",
                "oncomplete", "OnFadeComplete",
                "oncompleteparams", false
            ));
        }

        /// <summary>
        /// iTween calls this by name on each update, so renaming it stops the fade from changing
        /// alpha.
        /// </summary>
        protected void OnFadeUpdate(float value)
        {
            alpha = value;
        }

        protected void OnFadeComplete(bool visible)
        {
            this.visible = visible;
        }
        
        /// <summary>
        /// For example, with offset (5,0,0) and center (0,10,0), a cell that maps to (100,50,0)
        /// gives (105,40,0).
        /// </summary>
        public void Move(Vector3 vec)
        {
            gridPosition = vec;
            Vector3 pos = BattleGridLayout.GridToPosition(vec.x, m_height, vec.z);
            calculatedPosition3 = offset + pos - (Vector3)model.center;
        }

        /// <summary>
        /// Uses the position stored in Initialize, so a height set after Initialize does not apply
        /// here, unlike in Move.
        /// </summary>
        public void ResetPosition()
        {
            gridPosition = defaultGridPosition;
            calculatedPosition3 = offset + m_defaultPosition;
        }

        public void ResetOffset()
        {
            offset = Vector3.zero;
            Move(gridPosition);
        }

        /// <summary>
        /// When no callback is given, an empty action is passed instead, so OnCompleteShake can
        /// always call it.
        /// </summary>
        public virtual void Shake(float time, System.Action<BattleUnit> callback = null)
        {
            iTween.ShakePosition(gameObject, iTween.Hash(
                "x", 10,
                "y", 10,
                "time", time,
                "oncomplete", "OnCompleteShake",
                "oncompleteparams", callback == null ? new System.Action<BattleUnit>(_ => {}) : callback
            ));
        }

        protected void OnCompleteShake(System.Action<BattleUnit> callback)
        {
            callback(this);
        }

        public void setDungeonTreasureDrop(bool _set)
        {
            isTreasureDrop = _set;
        }

        public void setDungeonTreasureDropRarity(int _set)
        {
            TreasureDropRarity = _set;
        }
    }
}
