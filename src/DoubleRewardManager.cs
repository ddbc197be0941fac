/*
 * Grants a double reward after a rewarded video. WaitForDoubleRewardedVideo sets the static
 * waiting flag, which every instance shares, and shows the video. Update then polls until AD
 * reports the video watched, or at once if isPermaDoubleReward is 1. It clears the flags and calls
 * InvokeDoubleReward, which doubles the reward and shows the bonus objects and popup.
 */
using UnityEngine;

public class DoubleRewardManager : MonoBehaviour
{
    public static bool isWaitingForDoubleReward = false;
    public GameObject popup;
    public GameObject[] bonusObjects;

    void Start()
    {
    }

    public void WaitForDoubleRewardedVideo()
    {
        isWaitingForDoubleReward = true;
        // Cleared first so that a watched flag left from an earlier video cannot fire this reward.
        AD.rewardedVideoWatched = false;
        AD.Instance.ShowRewardVideo();
    }
    
    public void InvokeDoubleReward()
    {
        PlayingDataManager.Instance.DoubleRewardBasedOnGameMode();

        foreach (GameObject go in bonusObjects)
        {
            if (go != null)
            {
                go.SetActive(true);
            }
        }

        popup.SetActive(true);
    }

    // Update is called once per frame
    void Update() 
    {
        if (PlayingDataManager.Instance.isPermaDoubleReward == 1)
        {
            if (isWaitingForDoubleReward)
            {
                isWaitingForDoubleReward = false;
                InvokeDoubleReward();
            }
        }
        else if (isWaitingForDoubleReward && AD.rewardedVideoWatched)
        {
            AD.rewardedVideoWatched = false;
            isWaitingForDoubleReward = false;
            InvokeDoubleReward();
        }
    }
}
