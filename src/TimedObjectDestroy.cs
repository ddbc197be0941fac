/*
 * Destroys its GameObject Delay seconds after Start runs.
 */
using UnityEngine;

public class TimedObjectDestroy : MonoBehaviour
{
    public float Delay = 1f;

    private void Start()
    {
        Destroy(this.gameObject, Delay);
    }
}
