/*
 * Stops the NavMeshAgent on this object when a RagdollDeath or Death component on the same object
 * raises OnDeath. Components are cached in Awake, and the handler is attached in OnEnable and
 * removed in OnDisable, so repeated enable and disable cycles do not stack handlers.
 */
using UnityEngine;

public class DeathDisableNavMesh : MonoBehaviour
{
    //Disables NavMesh on death
    NavMeshAgent navAgent;
    RagdollDeath death;
    Death deathNormal;

    private void Awake()
    {
        navAgent = GetComponent<NavMeshAgent>();
        death = GetComponent<RagdollDeath>();
        deathNormal = GetComponent<Death>();
    }

    void OnEnable()
    {
        if (death != null)
        {
            death.OnDeath += StopNavMesh;
        }

        if (deathNormal != null)
        {
            deathNormal.OnDeath += StopNavMesh;
        }
    }

    void OnDisable()
    {
        if (death != null)
        {
            death.OnDeath -= StopNavMesh;
        }

        if (deathNormal != null)
        {
            deathNormal.OnDeath -= StopNavMesh;
        }

    }

    void StopNavMesh()
    {
        // Any of the three components may be absent, so each reference is null-checked.
        if (navAgent != null)
        {
            navAgent.Stop();
        }
    }

}
