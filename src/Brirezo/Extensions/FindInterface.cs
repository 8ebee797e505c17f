/*
 * Sends an event-system call upward through the hierarchy, running the given action on every
 * ancestor component that implements T.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Brirezo.Extensions {
    public static class FindInterface {
        /// <summary>
        /// 親にhandlerを伝える
        /// </summary>
        public static void DoParentEventSystemHandler<T>( this Transform self, Action<T> action ) where T : IEventSystemHandler {
            // 子から親のコンポーネントにイベントを渡していく（直下の親から順にイベントを渡していく）
            for ( var parent = self.transform.parent; parent != null; parent = parent.parent ) {
                // The walk starts at the direct parent, so components on self are never visited.
                // Each matching component on an ancestor is invoked, nearest ancestor first.
                foreach ( var comp in parent.GetComponents<Component>() ) {
                    if ( comp is T ) {
                        action ( (T)(object)comp );
                    }
                }
            }
        }
    }
}
