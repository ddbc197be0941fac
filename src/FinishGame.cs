/*
 * Stores a zombie kill count and a quest-finished flag of 1 in PlayerPrefs.
 */
using UnityEngine;

public class FinishGame : MonoBehaviour
{
    public UnityEngine.UI.InputField txtZombieKilled;

    public void Go()
    {
        // The integer Random.Range excludes its upper bound, so the fallback is 1 to 999.
        // Non-numeric text makes int.Parse throw.
        int zombieCount = Random.Range(1, 1000);
        if (this.txtZombieKilled.text != string.Empty)
        {
            zombieCount = int.Parse(this.txtZombieKilled.text);
        }
        PlayerPrefs.SetInt("MP_ZOMBIES_KILLED", zombieCount);
        PlayerPrefs.SetInt("MP_FINISH_QUEST", 1);
    }
}
