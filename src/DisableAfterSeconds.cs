/*
 * Deactivates its GameObject once secondsToWait seconds of scaled frame time have passed since it
 * was last enabled.
 */
using UnityEngine;

public class DisableAfterSeconds : MonoBehaviour
{
    public float secondsToWait;

    float elapsed = 0;

    private void Awake()
    {
        elapsed = 0;
    }

    void OnEnable()
    {
        elapsed = 0;
    }

    // Update is called once per frame
    void Update ()
    {
        elapsed += Time.deltaTime;
        if (elapsed >= secondsToWait)
        {
            gameObject.SetActive(false);
        }
    }
}
