/*
 * Raises OnDeath when Die is called, if any handler is subscribed.
 */
using UnityEngine;

public class Death : MonoBehaviour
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
