using UnityEngine;

/// <summary>
/// The game's data, loaded on first use and shared after.
/// </summary>
public class GameData
{
    private static GameData instance_;
    public static GameData Get
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new GameData();
                Debug.Log("Game data loaded.");
            }
            return instance_;
        }
    }
}
