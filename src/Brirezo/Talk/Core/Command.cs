/*
 * Base of every talk command, a per-frame state machine driven by calls to Update. The first
 * Update runs OnInitialize and, for break type none, triggers at once. Each update then runs
 * OnUpdate and adds at most one frame to a counter, at 30 frames per second. With break type
 * manual, reaching the frame count read from raw calls OnCompleteFrame, which finishes by default.
 * Three one-way flags tell owners when to start the next command (triggered), when the step counts
 * as done, and when to drop it (finished).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Or.Serialization;

namespace Brirezo.Talk.Core
{
	public class Command
	{
        public const string BREAKTYPE_NONE = "none";
        public const string BREAKTYPE_AUTO = "auto";
        public const string BREAKTYPE_MANUAL = "manual";

        /// <summary>
        /// In this class nothing triggers or finishes an auto command, so a subclass or an owner
        /// has to.
        /// </summary>
        protected string m_breakType = BREAKTYPE_AUTO;

        /// <summary>
        /// Shared by all commands; Unity's overloaded != treats a destroyed engine as null, so the
        /// getter searches the scene again.
        /// </summary>
        private static TalkEngine s_engine;

        protected float m_frameMax;
        protected float m_frameCount;

        private bool m_initialized;

        public static TalkEngine engine
        {
            get
            {
                TalkEngine result;
                if (!(s_engine != null))
                {
                    result = (s_engine = UnityEngine.Object.FindObjectOfType<TalkEngine>());
                }
                else
                {
                    result = s_engine;
                }
                return result;
            }
        }

        public bool isTriggered
        {
            get;
            private set;
        }

        public bool isDone
        {
            get;
            private set;
        }

        public bool isFinished
        {
            get;
            private set;
        }

        /// <summary>
        /// Example: frame 60 after 30 ticks of one frame each gives 0.5; manual commands clamp to 1
        /// at the end.
        /// </summary>
        public float ratio
        {
            get
            {
                return this.m_frameCount / this.m_frameMax;
            }
        }

        public Command()
        {
        }

        public Command(JsonDictionary raw)
        {
            // Keys absent from raw keep the field defaults: break type auto and zero frames.
            this.m_breakType = ((!raw.ContainsKey("break_type")) ? this.m_breakType : ((string)raw["break_type"]));
            this.m_frameMax = ((!raw.ContainsKey("frame")) ? this.m_frameMax : (float)raw["frame"]);
        }

        public void Dispose()
        {
            this.OnDispose();
        }

        public void Update()
        {
            // Once finished, Update does nothing, so owners may keep calling it until they remove
            // the command.
            if (this.isFinished)
            {
                return;
            }
            if (!this.m_initialized)
            {
                this.OnInitialize();
                this.m_initialized = true;
                if (this.m_breakType == BREAKTYPE_NONE)
                {
                    this.Trigger();
                }
                // A command that finishes inside OnInitialize skips OnUpdate and frame counting on
                // that tick.
                if (this.isFinished)
                {
                    return;
                }
            }
            this.OnUpdate();
            // Example: at 60 fps smoothDeltaTime is about 0.0167, a step of 0.5; at 20 fps the
            // step of 1.5 is clamped to 1, so slow frames stretch a command instead of skipping
            // frames.
            float frameStep = 30f * Time.smoothDeltaTime;
            frameStep = ((frameStep < 1f) ? frameStep : 1f);
            this.m_frameCount += frameStep;
            // Only manual commands end by frame count; with no frame key the first update already
            // reaches 0.
            if (this.m_breakType == BREAKTYPE_MANUAL && this.m_frameCount >= this.m_frameMax)
            {
                this.m_frameCount = this.m_frameMax;
                this.OnCompleteFrame();
            }
        }

        public void Trigger()
        {
            this.isTriggered = true;
        }

        public void Done()
        {
            this.isDone = true;
        }

        /// <summary>
        /// Finish sets all three flags, so a finished command also reads as triggered and done to
        /// its owner.
        /// </summary>
        public void Finish()
        {
            this.isTriggered = true;
            this.isDone = true;
            this.isFinished = true;
            this.OnFinish();
        }

        /// <summary>
        /// Depth-first: sets and chains, recognised by short type name, are searched through their
        /// own Find and not tested themselves; a subclass of either with another name is tested
        /// with match. The first hit ends the loop.
        /// </summary>
        public static Command Find(List<Command> commands, Predicate<Command> match)
        {
            Command command = null;
            foreach (Command current in commands)
            {
                string typeName = current.GetType().ToString();
                typeName = typeName.Substring(typeName.LastIndexOf(".") + 1);
                switch (typeName)
                {
                    case "CommandSet":
                        command = (current as Brirezo.Talk.Commands.CommandSet).Find(match);
                        break;
                    case "CommandChain":
                        command = (current as Brirezo.Talk.Commands.CommandChain).Find(match);
                        break;
                    default:
                        command = ((!match(current)) ? null : current);
                        break;
                }
                if (command != null)
                {
                    break;
                }
            }
            return command;
        }

        protected virtual void OnDispose()
        {
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        /// <summary>
        /// Manual commands finish when their frames run out unless a subclass overrides this.
        /// </summary>
        protected virtual void OnCompleteFrame()
        {
            this.Finish();
        }

        protected virtual void OnFinish()
        {
        }
    }
}
