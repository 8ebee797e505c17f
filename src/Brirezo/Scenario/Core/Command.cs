/*
 * Base class for scenario commands, driven by a parent calling Update once per frame. The first
 * Update runs OnInitialize. Every later one runs OnUpdate and advances a frame counter in
 * 30-per-second units. For manual break types, OnCompleteFrame runs when the counter reaches the
 * frame count. Three flags report progress to parents: isTriggered lets the next command start,
 * isDone reports finished children, and isFinished means the command is over and may be disposed.
 * Finish sets all three, reports the command's data to the engine, and then runs OnFinish.
 */
using UnityEngine;

namespace Brirezo.Scenario.Core
{
    /// <summary>
    /// 再生コマンドの基底となるクラス
    /// </summary>
    public class Command
    {
        /// <summary>
        /// none triggers right after initialization, auto leaves ending to the subclass, and manual
        /// ends on the frame counter through OnCompleteFrame.
        /// </summary>
        public const string BREAKTYPE_NONE = "none";
        public const string BREAKTYPE_AUTO = "auto";
        public const string BREAKTYPE_MANUAL = "manual";

        /// <summary>
        /// シナリオエンジンのインスタンスを返す
        /// </summary>
        public static ScenarioEngine engine
        {
            get
            {
                ScenarioEngine instance;

                if (s_engine != null)
                {
                    instance = s_engine;
                }
                else
                {
                    // FindObjectOfType ties ScenarioEngine to UnityEngine.Object, so a destroyed
                    // engine compares equal to null and a new lookup runs.
                    s_engine = GameObject.FindObjectOfType<ScenarioEngine>();
                    instance = s_engine;
                }

                return instance;
            }
        }

        /// <summary>
        /// コマンドが発火しているかどうか
        /// </summary>
        public bool isTriggered { get; private set; }

        /// <summary>
        /// コマンド内の配下が完了しているかどうか
        /// </summary>
        public bool isDone { get; private set; }

        /// <summary>
        /// コマンドが完了しているかどうか
        /// </summary>
        public bool isFinished { get; private set; }

        /// <summary>
        /// Update < (frame × FPS) = ratio
        /// </summary>
        public float ratio
        {
            get
            {
                // Frame count divided by frame count max. Only manual break types clamp the
                // counter, so for other types ratio can pass 1; for example, 45 of 30 frames gives
                // 1.5.
                return m_frameCount / m_frameMax;
            }
        }

        protected string m_breakType = BREAKTYPE_AUTO;

        protected float m_frameMax;

        protected float m_frameCount;

        private static ScenarioEngine s_engine;

        private bool m_initialized;

        private Or.Serialization.JsonDictionary m_info;

        public Command() { }

        /// <summary>
        /// Commands built with the parameterless constructor keep auto break type, a frame maximum
        /// of 0 and no data.
        /// </summary>
        public Command(Or.Serialization.JsonDictionary raw)
        {
            m_info = raw;
            m_breakType = !raw.ContainsKey("break_type") ? m_breakType : (string)raw["break_type"];
            m_frameMax = !raw.ContainsKey("frame") ? m_frameMax : (float)raw["frame"];
        }

        /// <summary>
        /// シーン終了まで破棄しないメソッド
        /// </summary>
        public void Dispose()
        {
            OnDispose();
        }

        /// <summary>
        /// コマンドの更新(再生)
        /// </summary>
        public void Update()
        {
            if (isFinished) return;

            if (m_initialized == false)
            {
                OnInitialize();
                m_initialized = true;

                if (m_breakType == BREAKTYPE_NONE)
                {
                    Trigger();
                }

                // Commands that finish inside OnInitialize get no OnUpdate and no frame advance.
                if (isFinished) return;
            }

            OnUpdate();

            // One frame at 30 per second equals 1. At 60 fps delta is about 0.5, and below 30 fps
            // it is capped at 1, so slow frames stretch the playback instead of skipping ahead.
            var delta = 30F * Time.smoothDeltaTime;
            delta = delta < 1F ? delta : 1F;
            m_frameCount += delta;

            if (m_breakType == BREAKTYPE_MANUAL && m_frameCount >= m_frameMax)
            {
                m_frameCount = m_frameMax;
                OnCompleteFrame();
            }
        }

        /// <summary>
        /// 次のコマンドを発火
        /// </summary>
        public void Trigger()
        {
            isTriggered = true;
        }

        /// <summary>
        /// 配下のコマンドを終了
        /// </summary>
        public void Done()
        {
            isDone = true;
        }

        /// <summary>
        /// コマンドを終了し、SelectJsonを返す
        /// </summary>
        public void Finish()
        {
            // Finishing implies both triggering and being done, so parents waiting on either flag
            // move on.
            isTriggered = true;
            isDone = true;
            isFinished = true;

            engine.SetFinishJson(m_info);
            OnFinish();
        }

        /// <summary>
        /// コマンドを検索して、見つけたものを返す
        /// </summary>
        /// <param name="commands"></param>
        /// <param name="match"></param>
        /// <returns></returns>
        public static Command Find(System.Collections.Generic.List<Command> commands, System.Predicate<Command> match)
        {
            Command command = null;
            
            foreach (var item in commands)
            {
                // Containers are recognized by the last part of their type name and searched
                // through their running children. The containers themselves are never passed to
                // match, and the first hit ends the search.
                string[] text = item.GetType().ToString().Split('.');
                string name = text[text.Length - 1];
            
                switch (name)
                {
                    case "CommandSet":
                        command = ((Commands.CommandSet)item).Find(match);
                        break;
            
                    case "CommandChain":
                        command = ((Commands.CommandChain)item).Find(match);
                        break;
            
                    case "CommandTurns":
                        command = ((Commands.CommandTurns)item).Find(match);
                        break;
            
                    default:
                        command = match(item) ? item : null;
                        break;
                }

                if (command != null) break;
            }
            
            return command;
        }

        /// <summary>
        /// コマンド終了時に実行（破棄時）
        /// </summary>
        protected virtual void OnDispose(){ }

        /// <summary>
        /// コマンド発火時に実行
        /// </summary>
        protected virtual void OnInitialize() { }

        /// <summary>
        /// コマンド発火時内容
        /// </summary>
        protected virtual void OnUpdate() { }

        /// <summary>
        /// OnUpdateが終了した時に実行
        /// </summary>
        protected virtual void OnCompleteFrame()
        {
            // Default ending for manual break types. Subclasses override it to trigger without
            // finishing.
            Finish();
        }

        /// <summary>
        /// コマンド終了時に実行
        /// </summary>
        protected virtual void OnFinish() { }
    }
}
