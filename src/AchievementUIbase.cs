/*
 * Base class for the achievement UI classes. It holds the shared category and rarity enums and
 * fixed layout counts, which are read through getters.
 */
using UnityEngine;
using Or.Serialization;
using Brirezo.Models;
using Brirezo.Helpers;

public class AchievementUIbase : MonoBehaviour
{
    private const int AllFrame_X_GRID = 4;
    private const int AllFrame_Y_GRID = 5;
    private const int SingleFrameItems = 5;

    /// <summary>
    /// AchievementSingleFrame.setFrameStyle uses the integer values 0, 1 and 2 as array indices.
    /// AchievementListUI shows no category items for any value other than COLLECTION or MEMORIAL.
    /// </summary>
    public enum AchievementCategory
    {
        COLLECTION,
        MEMORIAL,
        ALL
    };
    public enum Rare
    {
        NONE,
        BRONZE,
        SILVER,
        GOLD
    };

    public int getAllFrameGrid_X()
    {
        return AllFrame_X_GRID;
    }

    public int getAllFrameGrid_Y()
    {
        return AllFrame_Y_GRID;
    }

    public int getSingleFrameItems()
    {
        return SingleFrameItems;
    }
}
