/*
 * Shows a row of up to m_max icons as a gauge of current out of max. Layout builds the icons from
 * the prefab through Initialize, and Refresh later restyles the existing children without creating
 * any. Both paths go through RefreshTarget, so each index is shown or hidden, and set to "on" or
 * "off", by the same rule. layoutCount keeps the last current value, so a later Layout rebuilds
 * with it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Components;

namespace Brirezo.Components
{
	[RequireComponent(typeof(UnityEngine.UI.HorizontalLayoutGroup))]
	public class ExtIcons : PrefabLayout
	{
		#region Public Property
		/// <summary>
		/// When true, icons between current and max stay visible in their "off" state; when false
		/// they are hidden.
		/// </summary>
		public bool		showEmpty = false;


		#endregion



		#region Private Property
		[SerializeField]
		private int 	m_max = 5;


		#endregion

		//=====================================================/
		// 
		//=====================================================/
		public override void Layout()
		{
			if(prefab != null){
				this.Initialize(layoutCount, m_max);
			}
		}

		//=====================================================/
		//
		//=====================================================/
		public void Refresh( long current, long max ) {

			// The long is converted through its text, so a value outside the int range makes
			// int.Parse throw OverflowException.
			this.Refresh(int.Parse(current.ToString()), int.Parse(max.ToString()));
		}
		/// <summary>
		/// 更新する
		/// </summary>
		public void Refresh( int current, int max ) {

			this.layoutCount = current;

			var elements =  gameObject.GetComponentsInChildren<Transform>(true).ToList();

			if (elements.Count == 0) { return; }

			// GetComponentsInChildren includes this object's own transform, so it is removed to
			// make index 0 the first icon. The loop then expects at least m_max icons below this
			// object.
			elements.Remove(transform);

			for (var i = 0; i < m_max; i++)
			{
				RefreshTarget(
					elements[i], 
					i, 
					current, 
					max
					);
			}
		}

		//=====================================================/
		//
		//=====================================================/
		/// <summary>
		/// インスタンスを生成して初期化
		/// </summary>
		private void Initialize( int current, int max )
		{
			// 現在位置のキャッシュ
			this.layoutCount = current;
			// m_max is replaced here so that a later Refresh loops over the same number of icons
			// created below.
			m_max = max;
			this.Clear();

			for (int i = 0; i < max; i++)
			{
				var controller = InnerInstantiateObject(prefab).transform;
				RefreshTarget(controller,
				              i,
				              current,
				              max); 
			}
		}

		private void RefreshTarget(
			Transform target,
			int index,
			int current,
			int max
			){
			
			// Example with current 2, max 4, showEmpty true and m_max 5: indices 0 and 1 are
			// active and "on", 2 and 3 are active and "off", and 4 is inactive. With showEmpty
			// false, only 0 and 1 are active.
			bool enable = index < current || ( showEmpty && index < max );
			target.gameObject.SetActive( enable );
			var imageComponent = target.GetComponent<Or.UI.StateImage>();
			
			if( imageComponent != null ) {
				
				imageComponent.state = index >= current ? "off" : "on";
			}
			
		}
	}
}
