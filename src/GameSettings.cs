using UnityEngine;

public class GameSettings : MonoBehaviour
{
    private static GameSettings instance_;
    public static GameSettings Instance
    {
        get { return instance_; }
    }

    /// <summary>
    /// The game mode the player chose.
    /// </summary>
    public int gameMode;

    void Awake()
    {
        instance_ = this;
    }

    public int GetGameMode()
    {
        return gameMode;
    }
}
