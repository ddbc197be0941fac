using UnityEngine;

public class DoubleRewardOnEnable : MonoBehaviour
{
    [SerializeField]
    DoubleRewardManager drm;

    /// <summary>
    /// One-shot trigger: each enable requests the video and then hides itself.
    /// </summary>
    void OnEnable()
    {
        drm.WaitForDoubleRewardedVideo();
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update ()
    {
    }
}
