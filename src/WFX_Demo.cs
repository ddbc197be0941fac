/*
 * spawnParticle clones the particle object and returns the new copy.
 */
using UnityEngine;

public class WFX_Demo : MonoBehaviour
{
    public GameObject particle;

    public GameObject spawnParticle()
    {
        return Instantiate(particle);
    }
}
