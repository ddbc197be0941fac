/*
 * Calls every OnDeath subscriber when Die runs; with none subscribed, nothing happens.
 */
using UnityEngine;

public class RagdollDeath : MonoBehaviour
{
    public delegate void OnDeathHandler();
    public event OnDeathHandler OnDeath;

    public void Die()
    {
        if (OnDeath != null)
        {
            OnDeath();
        }
    }
}
