using UnityEngine;

/// <summary>
/// The player's data during a game: score, escapes and combo, and the coins kept in PlayerPrefs.
/// </summary>
public class PlayingDataManager : MonoBehaviour
{
    private static PlayingDataManager instance_;
    public static PlayingDataManager Instance
    {
        get { return instance_; }
    }

    public int zombieScore;
    public int zombieEscapeCount;
    public int comboCounter;

    // Coins paid out since this game started, paid once more by a double reward.
    private int coinsThisGame;

    /// <summary>
    /// 1 once the permanent double reward is bought.
    /// </summary>
    public int isPermaDoubleReward
    {
        get { return PlayerPrefs.GetInt("isPermaDoubleReward", 0); }
        set { PlayerPrefs.SetInt("isPermaDoubleReward", value); }
    }

    private int Coins
    {
        get { return PlayerPrefs.GetInt("coins", 0); }
    }

    void Awake()
    {
        instance_ = this;
    }

    public void AddCoin(int amount)
    {
        PlayerPrefs.SetInt("coins", Coins + amount);
        coinsThisGame += amount;
    }

    public void DoubleRewardBasedOnGameMode()
    {
        PlayerPrefs.SetInt("coins", Coins + coinsThisGame);
    }
}
