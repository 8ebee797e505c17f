/*
 * Hides a view by moving its own GameObject to the layer named "Ignore" and restores the layer
 * saved before hiding.
 */
using UnityEngine;
using Or.DI;

namespace MimeTia
{
    public abstract class View : MonoBehaviour
    {
        private const string HIDE_LAYER = "Ignore";

        private bool m_hide = false;
        private int  m_layer = -1;

        protected View()
        {

        }

        /// <summary>
        /// 表示・非表示を行う
        /// </summary>
        /// <param name="hide">表示・非表示</param>
        public void Hide(bool hide)
        {
            // 値が変更されていない場合にはスルー
            if (hide == m_hide)
            {
                // Repeated calls with the same value do nothing, so the saved layer is not
                // overwritten by the hidden one.
                return;
            }

            if(hide)
            {
                // Only this object's layer is changed; children keep their layers.
                m_layer = gameObject.layer;
                gameObject.layer = LayerMask.NameToLayer(HIDE_LAYER);
            }
            else
            {
                // Reached only after an earlier hide, so m_layer holds a saved value and never -1
                // here.
                gameObject.layer = m_layer;
            }

            m_hide = hide;
        }
    }
}
