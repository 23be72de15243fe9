using SimpleJSON;
using UnityEngine;

/// <summary>
/// Shell events that each game handles its own way; ProjectSelector adds the game's subclass.
/// </summary>
public class OverRideEvents : MonoBehaviour
{
    public static OverRideEvents instance;

    protected virtual void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Starts the given level from its JSON.
    /// </summary>
    public virtual void OnPressedPlayLevelButton(int level, JSONClass json)
    {
    }
}
