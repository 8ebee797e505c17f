/*
 * Keeps renderers' sorting orders in step with the scene hierarchy. Every SortingElement registers
 * in a shared static list and links to the nearest SortingElement above it in the transform tree,
 * which forms trees of elements. Any change to a layer name, an order or a parent sets a shared
 * dirty flag. SortElements, called once per frame by SortingElementUpdater, then walks the trees
 * depth-first and writes consecutive order numbers to each element's ISortingElement or Renderer.
 * The serialized order is only a sort key among siblings, not the final value written.
 */
using MimeTia;
using UnityEngine;
using System.Collections.Generic;
using UniLinq;
using System;

namespace Or.Display
{
	[ExecuteInEditMode]
	public class SortingElement : MonoBehaviour {
		/// <summary>
		/// Nearest SortingElement on an ancestor transform, set by UpdateParent; null for a root
		/// element.
		/// </summary>
		SortingElement m_parent;                   // 親要素です.
		/// <summary>
		/// Found in Start; when present it receives the layer and order in place of the Renderer.
		/// </summary>
		ISortingElement m_sortingElement;          // このインスタンスのソートインタフェースです.
		[HideInInspector][SerializeField] string m_sortingLayerName;         // ソートするレイヤー名です.
		[HideInInspector][SerializeField] int m_sortingOrder;                // レイヤーに対するソート順です.

		static List<SortingElement> s_sortingElements = new List<SortingElement>();   // ソート対象のソートリストです.
		static bool s_dirty = false;                          // ダーティフラグです.


		public string sortingLayerName {
			get { return m_sortingLayerName; }
			set {
				m_sortingLayerName = value;
				s_dirty = true;
			}
		}

		public int sortingOrder {
			get { return m_sortingOrder; }
			set {
				m_sortingOrder = value;
				s_dirty = true;
			}
		}


		List<SortingElement> m_children = new List<SortingElement>();     // 子要素のリストです.


		/**
		 * <summary>
		 * 有効なソートリストのソート処理を行います.
		 * このメソッドは SortingElementUpdater のために提供されているので, SortingElement を留め置く場合は
		 * 自前で Update メソッド毎にコールしてください.
		 * </summary>
		 */
		public static void SortElements()
		{
			if(!s_dirty){ return; }
			s_dirty = false;


			// Only roots (null m_parent) start the walk; their descendants are reached through
			// m_children. Roots with equal sortingOrder fall back to hierarchy sibling index.
			SortingElement[] elements = (from i in s_sortingElements where null != i && null == i.m_parent select i).OrderBy(i => i.sortingOrder).ThenBy(i => i.transform.GetSiblingIndex()).ToArray();
			// Running counter shared across all trees via ref: root A with children B and C, then
			// root D, get 0, 1, 2 and 3.
			int order = 0;

			foreach(SortingElement element in elements)
			{
				SortElementsRecursively(element, ref order);
			}
		}


		/**
		 * <summary>
		 * 親要素を再帰的に走査し, 自分の子要素のソート処理を実行します.
		 * </summary>
		 * <param name="parent">処理する親要素です.</param>
		 * <param name="sortingOrder">レイヤーソートする値です.</param>
		 */
		static void SortElementsRecursively(SortingElement parent, ref int sortingOrder)
		{
			if(null == parent){ return; }

			if(null != parent.m_sortingElement)
			{
				parent.m_sortingElement.sortingLayerName = parent.sortingLayerName;
				parent.m_sortingElement.sortingOrder = sortingOrder;
			}
			else if(null != parent.GetComponent<Renderer>())
			{
				parent.GetComponent<Renderer>().sortingLayerName = parent.sortingLayerName;
				parent.GetComponent<Renderer>().sortingOrder = sortingOrder;
			}
			// Incremented even when the element has neither the interface nor a Renderer, so such
			// an element still uses up one order number.
			++sortingOrder;

			SortingElement[] children = (from i in parent.m_children where null != i select i).OrderBy(i => i.sortingOrder).ThenBy(i => i.transform.GetSiblingIndex()).ToArray();
			foreach(SortingElement child in children)
			{
				SortElementsRecursively(child, ref sortingOrder);
			}
		}

		/**
		 * <summary>
		 * ソートリストを再構築します.
		 * パフォーマンスに影響するので, エディタ上でのみ使用します.
		 * </summary>
		 */
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public static void ReloadElements()
		{
			SortingElement[] elements = GameObject.FindObjectsOfType<SortingElement>();
			// Only a change in count triggers a rebuild; the same number of different elements is
			// not detected.
			if(s_sortingElements.Count == elements.Length){ return; }

			s_sortingElements.Clear();
			foreach(SortingElement element in elements)
			{
				s_sortingElements.Add(element);
				// Start is rerun to refresh the sort interface and parent link of each element
				// found.
				element.Start();
			}

			Debug.LogWarning(string.Format("Reload SortingElements: {0}", s_sortingElements.Count));
		}

		void Awake()
		{
			s_sortingElements.Add(this);

			//親変更はスクリプトからするとオーダーがずれてしまうので
			sortingLayerName = m_sortingLayerName;
			// Assigning the serialized values back through the setters only sets the dirty flag.
			sortingOrder = m_sortingOrder;
		}

		void Start()
		{
			m_sortingElement = (ISortingElement)GetComponent(typeof(ISortingElement));
			UpdateParent();

			s_dirty = true;
		}

		void OnDestroy()
		{
			// Leaves the parent's child list and clears its own children before leaving the shared
			// list.
			if(null != m_parent){ m_parent.RemoveChild(this); }
			m_parent = null;

			m_children.Clear();
			s_dirty = true;

			s_sortingElements.Remove(this);
		}

		void OnTransformParentChanged()
		{
			UpdateParent();
		}

		/**
		 * <summary>
		 * 親のTransform情報を基に, 現在の親要素を更新します.
		 * </summary>
		 */
		void UpdateParent()
		{
			if(null != m_parent)
			{
				m_parent.RemoveChild(this);
				m_parent = null;
			}

			if(null != transform.parent)
			{
				// GetComponentInParent starts from the parent transform, so this element is never
				// its own parent; transforms without a SortingElement are skipped on the way up.
				m_parent = transform.parent.GetComponentInParent<SortingElement>();
			}

			if(null != m_parent)
			{
				m_parent.AddChild(this);
			}

			s_dirty = true;
		}


		/**
		 * <summary>
		 * 子要素を追加します.
		 * </summary>
		 * <param name="child">子要素です.</param>
		 */
		public void AddChild(SortingElement child)
		{
			// Duplicate adds are ignored, so a child is walked once per sort.
			if(m_children.Contains(child)){ return; }
			m_children.Add(child);
		}


		/**
		 * <summary>
		 * 子要素を削除します.
		 * </summary>
		 * <param name="child">子要素です.</param>
		 */
		public void RemoveChild(SortingElement child)
		{
			m_children.Remove(child);
		}
	}
}
