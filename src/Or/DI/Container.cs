/*
 * Keeps a process-wide registry that maps names to objects created on demand. A single static
 * instance is made on first use, and Set stores a creation delegate under a name, by default the
 * short type name. The first Get for that name runs the delegate, caches its result and drops the
 * delegate, so later Gets return the same object. Remove and RemoveAll drop registrations and hand
 * back the objects already created. Lookups are case-sensitive string matches, so a type is
 * registered and fetched under the same name only when both calls use the same type.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Or.DI
{
    /// <summary>
    /// インスタンスを登録・呼び出すクラス
    /// </summary>
    /// <remarks>
    /// 実現したいこと
    /// ・インスタンスをクラス名で管理できる
    /// ・インスタンスをID名で管理できる
    /// ・生成タイミングをInjection元に任せる
    /// </remarks>
    public sealed class Container
    {
        /// <summary>
        /// 動的生成用デリゲート
        /// </summary>
        public delegate object CreationDelegate();

        // オブジェクトを管理するインスタンス
        private static Container                s_instance;

        // 登録済みのオブジェクトID
        private Dictionary<string, ObjectInfo>  m_objects = new Dictionary<string, ObjectInfo>();

        /// <summary>
        /// Class上の個体情報
        /// </summary>
        private class ObjectInfo
        {
            // 指定したオブジェクト名
            public string               objectName;

            // 動的生成用デリゲート
            public CreationDelegate     creation;

            // 保持しているオブジェクト
            public object               instance;

            /// <summary>
            /// インスタンス作成
            /// </summary>
            public ObjectInfo(string objectName, CreationDelegate createHandler)
            {
                this.objectName     = objectName;
                this.creation       = createHandler;
                this.instance       = null;
            }

            /// <summary>
            /// インスタンス破棄
            /// </summary>
            ~ObjectInfo()
            {
                objectName          = string.Empty;
                creation            = null;
                instance            = null;
            }
        }

        private Container()
        {
            
        }

        private static Container instance
        {
            get
            {
                // Created lazily on first access and kept for the rest of the process.
                if(null == s_instance)
                {
                    s_instance = new Container();
                }

                return s_instance;
            }
        }

        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="objectName">オブジェクト名</param>
        /// <param name="createHandler">動的生成用デリゲート</param>
        public static void Set(string objectName, CreationDelegate createHandler)
        {
            // The name is used as given; null would make the dictionary throw.
            instance.InternalSet(objectName, createHandler);
        }

        /// <summary>
        /// 登録
        /// </summary>
        public static void Set<T>(CreationDelegate createHandler) where T : class
        {
            // Uses the short type name, so Set<EventSystem> registers "EventSystem"; two types
            // with the same name in different namespaces share one key.
            Set(typeof(T).Name, createHandler);
        }

        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="objectName">オブジェクト名</param>
        /// <param name="createHandler">動的生成用デリゲート</param>
        public void InternalSet(string objectName, CreationDelegate createHandler)
        {
            // 既に登録されている
            if (m_objects.ContainsKey(objectName))
            {
                // After the log, Dictionary.Add throws ArgumentException for the duplicate key, so
                // a name can be registered only once until it is removed.
                Debug.LogError("同じキーが存在します");
            }

            // ディクショナリに追加
            m_objects.Add(objectName, new ObjectInfo(objectName, createHandler));
        }

        /// <summary>
        /// 取得
        /// </summary>
        public static object Get(string objectName)
        {
            return instance.InternalGet(objectName);
        }

        /// <summary>
        /// 取得
        /// </summary>
        public object InternalGet(string objectName)
        {
            if (!m_objects.ContainsKey(objectName))
            {
                // An unknown name returns null instead of throwing.
                return null;
            }

            ObjectInfo info = m_objects[objectName];
            if(null == info.instance)
            {
                // インスタンスを遅延作成
                if(null != info.creation)
                {
                    // The delegate runs at most once; if it returns null, creation is cleared
                    // anyway, so every later Get returns null without trying again.
                    info.instance = info.creation();
                    info.creation = null;
                }
            }
            return info.instance;
        }

        /// <summary>
        /// 取得
        /// </summary>
        public static T Get<T>(string objectName = null) where T : class
        {
            return instance.InternalGet<T>(objectName);
        }

        /// <summary>
        /// 取得
        /// </summary>
        public T InternalGet<T>(string objectName = null) where T : class
        {
            // A null or empty name falls back to the type name, matching what Set<T> used.
            if(string.IsNullOrEmpty(objectName))
            {
                objectName = typeof(T).Name;
            }
            // The cast throws InvalidCastException if the stored object is not a T; a null result
            // passes through.
            return (T)Get(objectName);
        }

        /// <summary>
        /// 削除
        /// </summary>
        public static object Remove(string objectName)
        {
            return instance.InternalRemove(objectName);
        }

        /// <summary>
        /// 削除
        /// </summary>
        public object InternalRemove(string objectName)
        {
            object value = null;
            if(m_objects.ContainsKey(objectName))
            {
                // Returns the created object, or null if the delegate never ran; the object itself
                // is not destroyed.
                value = m_objects[objectName].instance;
                m_objects.Remove(objectName);
            }
            return value;
        }

        /// <summary>
        /// 全削除
        /// </summary>
        public static object[] RemoveAll()
        {
            return instance.InternalRemoveAll();
        }

        /// <summary>
        /// 全削除
        /// </summary>
        public object[] InternalRemoveAll()
        {
            List<object> result = new List<object>();

            // Only objects already created are returned; registrations whose delegate never ran
            // are simply dropped.
            foreach(var value in m_objects)
            {
                if(null != value.Value.instance)
                {
                    result.Add(value.Value.instance);
                }
            }

            // The same Container instance is kept, so later Set calls start from an empty
            // registry.
            m_objects.Clear();

            return result.ToArray();
        }

        /// <summary>
        /// 登録されている一覧を表示
        /// </summary>
        public static void Dump()
        {
            instance.InternalDump();
        }

        /// <summary>
        /// 登録されている一覧を表示
        /// </summary>
        private void InternalDump()
        {
            // Logs only the registered names, not the objects.
            foreach (var value in m_objects)
            {
                Debug.Log(value.Key);
            }
        }
    }
}
