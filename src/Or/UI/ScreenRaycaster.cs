/*
 * GraphicRaycaster that ranks itself by the sibling ScreenLayer. The layer's sorting layer name
 * selects a fixed band from LayerOrders, and its sortingOrder is added on top, so the event system
 * orders raycasters by screen layer. If there is no ScreenLayer, both priorities are 0.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Or.UI
{
	public sealed class ScreenRaycaster : GraphicRaycaster
	{
		/// <summary>
		/// Bands are 100000 apart, so a sortingOrder from 0 to 99999 stays inside its own layer's
		/// band.
		/// </summary>
		private enum LayerOrders
		{
			Default = 100000,
			BattleBackground = 200000,
			BattlefieldShadow = 300000,
			BattlefieldCellRoad = 400000,
			BattlefieldCell = 500000,
			BattleShadow = 600000,
			BattleFieldEffect = 700000,
			BattleUnit = 800000,
			BattleMainUnit = 900000,
			BattleEffect = 1000000,
			BattleOverlay = 1100000,
			UI = 1200000,
			Overlay = 1300000,
			Tutorial = 1400000,
			Loading = 1500000,
			Alert = 1600000,
			TapEffect = 1700000
		}
		private ScreenLayer m_layer;
		private ScreenLayer layer
		{
			get
			{
				if (null == m_layer)
				{
					m_layer = GetComponent<ScreenLayer>();
				}
				return m_layer;
			}
		}
		/// <summary>
		/// The name must match a member exactly, because Enum.Parse throws for any other name. For
		/// example, "UI" with sortingOrder 5 gives a priority of 1200005.
		/// </summary>
		private int GetLayerOrder(string layerName)
		{
			return (int)(LayerOrders)Enum.Parse(typeof(LayerOrders), layerName);
		}
		public override int renderOrderPriority
		{
			get
			{
				if (null != layer)
				{
					return GetLayerOrder(layer.sortingLayerName) + layer.sortingOrder;
				}
				return 0;
			}
		}
		public override int sortOrderPriority
		{
			get
			{
				if (null != layer)
				{
					return GetLayerOrder(layer.sortingLayerName) + layer.sortingOrder;
				}
				return 0;
			}
		}
	}
}
