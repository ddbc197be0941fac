/*
 * Grants in-game coins for four rewards (a timed free click, a rewarded video, and one-time
 * Facebook and Twitter claims) and drives their buttons. Start shows the amounts, hides any social
 * button already claimed according to PlayerPrefs, and restores the saved time of the last free
 * click. The claim methods set the gain text, add coins through PlayingDataManager and open the
 * claim dialog. The video claim instead raises a flag and waits for Update to see
 * AD.rewardedVideoWatched. Update also counts down the free-click cooldown every frame and
 * switches the button between the timer and the claim text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FreeRewardsManager : MonoBehaviour {
    public const int freeClickCashAmt = 100;
    public const int videoCashAmt = 50;
    public const int facebookCashAmt = 200;
    public const int twitterCashAmt = 200;

    /// <summary>
    /// Cooldown in seconds between free clicks: 600 gives a ten-minute wait, shown as 00:10:00 just
    /// after a claim.
    /// </summary>
    public const int freeClickTimer = 600;

    public GameObject claimdialog;
    public GameObject freeclickBtn;
    public GameObject rewardvideoBtn;
    public GameObject facebookBtn;
    public GameObject twitterBtn;

    public Text freeclickCash;
    public Text rewardvideoCash;
    public Text facebookCash;
    public Text twitterCash;

    /// <summary>
    /// These mirror the PlayerPrefs keys "fbclaimed" and "twitterclaimed"; once a key holds 1,
    /// Start hides that button on every later launch.
    /// </summary>
    bool fbclaimed, twitterclaimed;

    public Text freeclicktimer;
    public Text freeclickclaimtext;
    public Text amtgaintext;

    /// <summary>
    /// Set only by ClaimVideo, so Update credits a watched video only when this component asked for
    /// it.
    /// </summary>
    bool tryingToClaimVideo;

    /// <summary>
    /// Static, so every instance shares one value; Update measures the cooldown from it.
    /// </summary>
    public static DateTime lastclick;

    private TimeSpan timelimit;
    // Use this for initialization
    void Start () {
        freeclickCash.text = freeClickCashAmt.ToString();
        rewardvideoCash.text = videoCashAmt.ToString();
        facebookCash.text = facebookCashAmt.ToString();
        twitterCash.text = twitterCashAmt.ToString();

        fbclaimed = PlayerPrefs.GetInt("fbclaimed", 0) == 1 ? true : false;
        twitterclaimed = PlayerPrefs.GetInt("twitterclaimed", 0) == 1 ? true : false;
        if (fbclaimed) facebookBtn.SetActive(false);
        if (twitterclaimed) twitterBtn.SetActive(false);

        timelimit = TimeSpan.FromSeconds(freeClickTimer);

        // With nothing saved, the default "0" gives DateTime.FromBinary(0), the earliest possible
        // date, so the cooldown has long passed and the button is usable at once.
        lastclick = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("lastclicktime", "0")));
    
    }

    void ShowClaimDialog()
    {
        claimdialog.SetActive(true);
    }


    public void ClaimFreeClick()
    {
        amtgaintext.text = "+$" + freeClickCashAmt.ToString();

        // The in-memory copy drives Update now, and the saved copy restores it in Start; ToBinary
        // keeps the DateTime kind so FromBinary round-trips it.
        lastclick = DateTime.Now;
        PlayerPrefs.SetString("lastclicktime", DateTime.Now.ToBinary().ToString());

        PlayingDataManager.Instance.AddCoin(freeClickCashAmt);
        ShowClaimDialog();

        int numtoshowinterstitial = PlayerPrefs.GetInt("numtotalplays", 0);
        if (numtoshowinterstitial>=3)
            {
            }
    }
    public void ClaimVideo()
    {
        amtgaintext.text = "+$" + videoCashAmt.ToString();

        tryingToClaimVideo = true;
        // Clearing the flag before the ad plays stops an earlier watched result from paying out at
        // once.
        AD.rewardedVideoWatched = false;
        AD.Instance.ShowRewardVideo();
    }
    public void ClaimFacebook()
    {
        amtgaintext.text = "+$" + facebookCashAmt.ToString();

        PlayingDataManager.Instance.AddCoin(facebookCashAmt);
        // The flag is saved before the page opens, so the reward cannot be taken again after a
        // restart.
        PlayerPrefs.SetInt("fbclaimed", 1);
        fbclaimed = true;
        facebookBtn.SetActive(false);
        Application.OpenURL("http://www.facebook.com/examplestudio/");
        ShowClaimDialog();
    }
    public void ClaimTwitter()
    {
        amtgaintext.text = "+$" + twitterCashAmt.ToString();

        PlayingDataManager.Instance.AddCoin(twitterCashAmt);
        PlayerPrefs.SetInt("twitterclaimed", 1);
        twitterclaimed = true;
        twitterBtn.SetActive(false);
        Application.OpenURL("http://twitter.com/examplestudio");
        ShowClaimDialog();
    }

    void Update()
    {
        // Both flags are cleared before coins are added, so one watched video pays exactly once.
        if (tryingToClaimVideo && AD.rewardedVideoWatched)
        {
            tryingToClaimVideo = false;
            AD.rewardedVideoWatched = false;
            PlayingDataManager.Instance.AddCoin(videoCashAmt);
            ShowClaimDialog();
        }

        DateTime newdate = DateTime.Now;
        TimeSpan duration = newdate.Subtract(lastclick);
        TimeSpan leftoveramt = timelimit - duration;
        // Example: three minutes after a claim, leftoveramt is seven minutes and the text reads
        // 00:07:00.
        freeclicktimer.text = string.Format("{0:00}:{1:00}:{2:00}", leftoveramt.Hours, leftoveramt.Minutes, leftoveramt.Seconds);

        // While time remains the button is disabled and the timer shows; at zero or below, the
        // claim text replaces the timer.
        if (leftoveramt.TotalSeconds>0)
        {
            freeclickBtn.GetComponent<Button>().interactable = false;
            freeclickclaimtext.gameObject.SetActive(false);
            freeclicktimer.gameObject.SetActive(true);
        } else
        {
            freeclickBtn.GetComponent<Button>().interactable = true;
            freeclickclaimtext.gameObject.SetActive(true);
            freeclicktimer.gameObject.SetActive(false);
        }
    }
	
}
