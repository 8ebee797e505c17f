/*
 * Base class for battle commands. It holds a break type and a frame length read from JSON, plus
 * three status flags that runners check. Update calls OnInitialize once, on the first call, and
 * then advances a frame counter at 30 per second, with at most one frame added per call. For
 * manual commands, it calls OnCompleteFrame when the counter reaches the frame length, and by
 * default that calls Finish. Finish sets all three flags, reports the command's JSON to the engine
 * and calls OnFinish. Find walks nested CommandSet, CommandChain and CommandTurns containers to
 * locate a matching command.
 */
using UnityEngine;
using System.Collections.Generic;
using Brirezo.Battle.Commands;
using Brirezo.Battle.InnerCommands;
using Or.Serialization;

namespace Brirezo.Battle.Core
{
    /// <summary>
    /// バトル内のコマンドのすべての基底。
    /// あらゆるタイプのコマンドはこのクラスを継承する必要がある。 @kpc_docs
    /// </summary>
    public class Command
    {
        /// <summary>
        /// フレーム管理をずらさないタイプ
        /// </summary>
        public const string BREAKTYPE_NONE = "none";

        /// <summary>
        /// 自分の完了をトリガーにして次のコマンドを呼ぶタイプ
        /// </summary>
        public const string BREAKTYPE_AUTO = "auto";

        /// <summary>
        /// `Done`すると次のコマンドを呼ぶタイプ
        /// </summary>
        public const string BREAKTYPE_MANUAL = "manual";

        /// <summary>
        /// バトルエンジンのキャッシュ
        /// </summary>
        private static BattleEngine s_engine = null;

        /// <summary>
        /// 任意処理を実行するかどうかの条件管理
        /// </summary>
        protected int m_frame = 0;

        /// <summary>
        /// エフェクト等のフレーム
        /// </summary>
        protected float m_frameMax = 0;

        /// <summary>
        /// エフェクト等のフレームカウント
        /// </summary>
        protected float m_frameCount = 0;

        /// <summary>
        /// フレーム管理をどうするかのタイプ
        /// </summary>
        protected string m_breakType = BREAKTYPE_AUTO;

        /// <summary>
        /// 初期化されているかどうかのフラグ
        /// </summary>
        private bool m_initialized;

        /// <summary>
        /// `finish`コマンド発行時のデータ
        /// </summary>
        private JsonDictionary m_info = null;

        /// <summary>
        /// バトルエンジンを返す
        /// </summary>
        /// <value>バトルエンジンのキャッシュ</value>
        public static BattleEngine engine
        {
            get
            {
                // Static, so all commands share one engine that is looked up in the scene once it
                // exists and reused afterwards.
                if (s_engine != null)
                {
                    return s_engine;
                }
                else
                {
                    s_engine = GameObject.FindObjectOfType<BattleEngine>();
                    return s_engine;
                }
            }
        }

        /// <summary>
        /// コマンドが実行できる状態かどうかのステータス
        /// </summary>
        /// <value>実行できるかどうか</value>
        public bool isTriggered { get; private set; }

        /// <summary>
        /// コマンドが完了しているかどうかのステータス
        /// </summary>
        /// <value>コマンドを完了しているかどうか</value>
        public bool isDone { get; private set; }

        /// <summary>
        /// コマンドがすべて完了しているかどうかのステータス
        /// </summary>
        /// <value>すべて完了しているかどうか</value>
        public bool isFinished { get; private set; }

        /// <summary>
        /// 現時点の進捗
        /// フェードアウトしながらプレイヤーを移動するなど、任意のタイミングで処理を入れたいときに利用
        /// </summary>
        /// <value>経過時間バーにあたる</value>
        public float ratio
        {
            get
            {
                // The fraction of the frame length that has elapsed; for example, 15 of 30 frames
                // gives 0.5.
                return m_frameCount / m_frameMax;
            }
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        public void Dispose()
        {
            // Only forwards to OnDispose and leaves the status flags unchanged.
            OnDispose();
        }


        /// <summary>
        /// 初期化処理
        /// </summary>
        public Command()
        {
        }

        /// <summary>
        /// JSONからブレイクタイプとフレーム数を読み込んで初期化する
        /// </summary>
        public Command(JsonDictionary raw)
        {
            m_info = raw;
            // Missing keys keep the defaults: the auto break type and a frame length of 0.
            m_breakType = !raw.ContainsKey("break_type") ? m_breakType : (string)raw["break_type"];
            m_frameMax = !raw.ContainsKey("frame") ? m_frameMax : (float)raw["frame"];
        }

        /// <summary>
        /// 状態フラグ `isTriggered`、`isDone`、`isFinished` をすべて`true`にする。
        /// </summary>
        public void Finish()
        {
            isTriggered = true;
            isDone = true;
            isFinished = true;
            // Every Finish reports this command's JSON to the engine; for the parameterless
            // constructor, that JSON is null.
            engine.SetFinishJson(m_info);
            OnFinish();
        }

        /// <summary>
        /// 毎フレーム呼ばれ、初期化とフレームの進行を行う @kpc_docs
        /// </summary>
        public void Update()
        {
            // A finished command ignores any further updates.
            if (isFinished)
            {
                return;
            }

            if (!m_initialized)
            {
                // OnInitialize runs on the first Update rather than in the constructor, and it may
                // call Finish itself.
                OnInitialize();

                m_initialized = true;

                // フレーム管理をしないので、初期化時点で呼び出しできるステータスにしておく
                if (m_breakType == BREAKTYPE_NONE)
                {
                    Trigger();
                }

                // Covers OnInitialize having finished the command, so OnUpdate is skipped.
                if (isFinished)
                {
                    return;
                }
            }

            OnUpdate();

            // Progress is counted in 30-fps frames. At 60 fps, smoothDeltaTime is about 0.0167,
            // which gives a step of 0.5. After a long stall, the step is capped at one frame.
            float step = 30f * Time.smoothDeltaTime;
            step = step < 1f ? step : 1f;
            m_frameCount += step;

            // In this class, only manual commands end by the frame count; the other break types
            // need Finish to be called elsewhere.
            if (m_breakType == BREAKTYPE_MANUAL && m_frameCount >= m_frameMax)
            {
                // Clamped so that ratio reads exactly 1 at completion.
                m_frameCount = m_frameMax;
                OnCompleteFrame();
            }
        }

        /// <summary>
        /// 状態フラグ `isTriggered` を`true`にして実行可能にする
        /// </summary>
        public void Trigger()
        {
            // Only sets the flag; what it allows depends on the runner that reads isTriggered.
            isTriggered = true;
        }

        /// <summary>
        /// 状態フラグ `isDone` を`true`にして完了にする
        /// </summary>
        public void Done()
        {
            // Only sets isDone; unlike Finish, it neither reports to the engine nor stops Update.
            isDone = true;
        }

        /// <summary>
        /// 対象のコマンド配列配下のコマンドから対象のコマンドを抽出する
        /// </summary>
        /// <param name="commands">対象のコマンド配列</param>
        /// <param name="match">検索条件</param>
        /// <returns>検索結果。見つからない場合は`null`がかえってくる</returns>
        public static Command Find(List<Command> commands, System.Predicate<Command> match)
        {
            Command found = null;
            foreach (Command command in commands)
            {
                // Containers are recognized by their simple type name, and any other name falls
                // through to the default case and is matched directly.
                string cls = command.GetType().ToString();
                cls = cls.Substring(cls.LastIndexOf(".") + 1);

                switch (cls)
                {
                    case "CommandSet":
                        found = ((CommandSet)command).Find(match);
                        break;
                    case "CommandChain":
                        found = ((CommandChain)command).Find(match);
                        break;
                    case "CommandTurns":
                        found = ((CommandTurns)command).Find(match);
                        break;
                    default:
                        // A leaf command is tested against the predicate itself.
                        found = match(command) ? command : null;
                        break;
                }

                // Returns the first match in list order, searching each container fully before
                // moving to the next one. The result is null when nothing matches or the list is
                // empty.
                if (found != null)
                {
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Hook for subclasses, empty in this base.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// 初期化処理時に呼び出される
        /// </summary>
        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// 更新処理時
        /// </summary>
        protected virtual void OnUpdate()
        {
        }

        /// <summary>
        /// 終了処理時
        /// </summary>
        protected virtual void OnFinish()
        {
        }

        protected virtual void OnCompleteFrame()
        {
            // The default completion for manual commands ends the command.
            Finish();
        }
    }
}
