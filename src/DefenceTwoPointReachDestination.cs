/*
 * Despawns this object to the named pool once its agent is within one unit of its destination,
 * moving one point from zombieScore to zombieEscapeCount.
 */
using UnityEngine;
using PathologicalGames;

public class DefenceTwoPointReachDestination : MonoBehaviour {

    NavMeshAgent nav;
    GameObject[] targets;

    public string poolName;

    private void Awake()
    {
        targets = GameObject.FindGameObjectsWithTag("DefenseTarget");
        nav = GetComponent<NavMeshAgent>();
    }

    void OnEnable()
    {
        
    }

    // Update is called once per frame
    void Update ()
    {
        if (nav != null)
        {
            // This is polled every frame, so the despawn happens on the first frame that
            // remainingDistance is 1.0 or less.
            if (nav.remainingDistance <= 1.0f)
            {
                // With a score of 0, the escape is not counted and the score stays at zero.
                if(PlayingDataManager.Instance.zombieScore > 0)
                {
                    PlayingDataManager.Instance.zombieScore--;
                    PlayingDataManager.Instance.zombieEscapeCount++;
                }
                PoolManager.Pools[poolName].Despawn(transform);
            }
        }
    }
}
