/*
 * Every frame, activates or deactivates the direct children of this object depending on whether
 * MultiplayerPreview reports unlocked. Inspector flags choose the action for each state.
 */
using UnityEngine;

public class EnableDisableMultiplayerPreview : MonoBehaviour
{
    public bool enableIfUnlock;
    public bool disableIfUnlock;

    public bool enableIfLock;
    public bool disableIfLock;

    // Use this for initialization
    void Start ()
    {
	
	}

    void Update()
    {
        if (MultiplayerPreview.Instance.IsUnlocked == true)
        {
            if (this.enableIfUnlock == true)
            {
                // Iterating a Transform visits only its direct children, not their descendants.
                foreach (Transform child in this.transform)
                {
                    child.gameObject.SetActive(true);
                }
            }
            // If the enable and disable flags for the same state are both set, this loop runs
            // second, so the children end up inactive.
            if (this.disableIfUnlock == true)
            {
                foreach (Transform child in this.transform)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            if (this.enableIfLock == true)
            {
                foreach (Transform child in this.transform)
                {
                    child.gameObject.SetActive(true);
                }
            }
            if (this.disableIfLock == true)
            {
                foreach (Transform child in this.transform)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }
}
