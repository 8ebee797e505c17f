/*
 * Fills a container with copies of a prefab: Layout first clears the container's existing
 * children, then instantiates layoutCount copies under it and keeps them in contents. The
 * container is this GameObject unless usePlaceHolder selects m_placeHolder. Copies get
 * HideInHierarchy when hideChildren is set.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Brirezo.Components;

namespace Brirezo.Components
{
	/// <summary>
	/// プレハブの複製によってレイアウトを実行するコンポーネント。
	/// </summary>
    public class PrefabLayout : MonoBehaviour
    {
	    #region public

		[HideInInspector]
		public bool						usePlaceHolder = false;

		[HideInInspector]
		[SerializeField]
        GameObject						m_placeHolder = null;
		
		public GameObject				prefab = null;

		public GameObject[]				ignoreObjects = null;
		
		protected GameObject[]			contents = null;

		public int						layoutCount = 1;

		public bool						hideChildren = true;

		#endregion public

		#region accessor

        public GameObject placeHolder
        {
            get
            {
				// When usePlaceHolder is false, a value stored by the setter is kept but not used.
				return this.usePlaceHolder == false 
					? this.gameObject : this.m_placeHolder;
            }
            set
            {
                this.m_placeHolder = value;
            }
        }

		#endregion accessor

		#region public method

		public virtual void Layout()
		{
			this.Clear();

			// A layoutCount of zero or less leaves contents as an empty array after the clear.
			var contents = new List<GameObject>();
			
			for(var i = 0; i < layoutCount; i++)
			{
				contents.Add(this.InnerInstantiateObject());
			}

			this.contents = contents.ToArray();
		}

		#endregion public method

		#region protected method

		protected void Clear()
		{
			this.Clear(this.placeHolder);
		}

		protected void Clear(
			GameObject target)
		{
			if(target == null)
			{ 
				return;
			}

			if(contents != null) {
				contents = null;
			}

			// Includes target itself, which is skipped, and descendants at any depth. By default
			// only active ones are returned, so objects already hidden by InnerDestroyObject are
			// not collected again.
			var children = target.GetComponentsInChildren<Transform>();

			foreach(var child in children)
			{
				if(child == target.transform || ignoreObjects == null || ignoreObjects.Contains(child.gameObject)) {
					continue;
				}				
				InnerDestroyObject(child.gameObject);
			}
		}

		protected void InnerDestroyObject(
			GameObject				obj)
		{
			// 直ちに非表示にして、次フレームで削除する。
			// 現状のGUIの実装では、すぐに処理を継続すると面倒があるので。
			obj.SetActive(false);

			// Outside play mode the object is only deactivated.
			if(Application.isPlaying)
			{
				Destroy(obj);
			}
		}
        
		protected GameObject InnerInstantiateObject()
		{
			return this.InnerInstantiateObject(this.placeHolder, this.prefab);
		}

		protected GameObject InnerInstantiateObject(
			GameObject				prefab)
		{
			return this.InnerInstantiateObject(this.placeHolder, prefab);
		}

		protected GameObject InnerInstantiateObject(
			GameObject				target, 
			GameObject				prefab)
		{
			if(target == null)
			{ 
				return null;
			}

			GameObject				obj = null;

			if(Application.isPlaying)
			{
				obj	= GameObject.Instantiate(prefab);
			}
			
			obj.transform.SetParent(target.transform);
			
			// HideInHierarchy keeps the copies out of the Hierarchy window without affecting
			// rendering.
			obj.hideFlags = this.hideChildren 
				? HideFlags.HideInHierarchy : HideFlags.None;

			return obj;
		}
		
		#endregion protected method
	}
}
