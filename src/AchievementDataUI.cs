/*
 * Holds the full achievement list and shows one entry through DataItem. setAchievement must run
 * before DataInit. DataInit looks up the entry by id, fills and shows the item, loads its image,
 * subscribes to its events and then calls ButtonInit. Zoom changes from the item are passed on
 * through DataZoomEvent, and close empties and hides the item.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Or.DI;
using System;

using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;

/// <summary>
/// AchievementDataUI -
/// </summary>
public class AchievementDataUI : AchievementUIbase
{
    /// <summary>
	/// Data -
	/// </summary>
	public AchievementDataItem DataItem = default;

    /// <summary>
	/// m_achievement_all -
	/// </summary>
	private JsonCollection m_achievement_all = default;


    public event System.Action<bool> DataZoomEvent;

    /// <summary>
	/// setAchievement -
	/// </summary>
	public void setAchievement(JsonCollection _col)
	{
		this.m_achievement_all = _col;
	}

    /// <summary>
	/// DataInit -
	/// </summary>
	public void DataInit(string _achievement_id = "")
	{
		// Returns early when no list has been set or the id is empty, leaving the item as it was.
		if(this.m_achievement_all == null || string.IsNullOrEmpty(_achievement_id))
		{
			return;
		}

		// Matches each entry's "achievement_id", read as a string, against the requested id.
		var itemDic = (JsonDictionary)this.m_achievement_all.Find(i => (string)i["achievement_id"] == _achievement_id);

		this.DataItem.setParam(itemDic);
		this.DataItem.gameObject.SetActive(true);
		this.DataItem.ImageLoad(_achievement_id);

		// Removing each handler before adding it keeps exactly one subscription, however many
		// times DataInit runs.
		this.DataItem.MoveEvent -= this.OnMoveEvent;
		this.DataItem.MoveEvent += this.OnMoveEvent;
		this.DataItem.DataZoomEvent -= this.OnDataZoom;
		this.DataItem.DataZoomEvent += this.OnDataZoom;
		this.DataItem.ButtonInit();
	}

	/// <summary>
	/// close -
	/// </summary>
	public void close()
	{
		this.DataItem.clear();
		this.DataItem.gameObject.SetActive(false);
	}

	public void OnMoveEvent(string _at)
	{
		if(_at == "Next")
		{
		}else if(_at == "Back")
		{
		}
	}

	/// <summary>
	/// OnDataZoom -
	/// </summary>
	private void OnDataZoom(bool _isActive)
	{
		// Relays the item's zoom state to this panel's own subscribers, only when there are any.
		if(this.DataZoomEvent != null)
		{
			this.DataZoomEvent(_isActive);
		}
	}

}
