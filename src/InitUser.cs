using UnityEngine;
using System.Collections.Generic;

public class InitUser : MonoBehaviour
{
    public Transform prefab;
    /// <summary>
    /// Tracks the spawned panels so Refresh can destroy them before it rebuilds them.
    /// </summary>
    private List<Transform> instances;

    /// <summary>
    /// Shared by every InitUser and reset to zero on each Refresh.
    /// </summary>
    public static int instanceCount = 0;

    void Awake()
    {
        instances = new List<Transform>();
    }

    // Destroy all the instances then recreate it again.
    public void Refresh()
    {
        // Destroy all the instances.
        foreach (Transform instance in instances)
        {
            Destroy(instance.gameObject);
        }
        // Clear the list.
        instances.Clear();
        // Reset the instance count.
        InitUser.instanceCount = 0;
        // Create a set of new objects.
        // Get PlayerPrefs "user_account_tokens"
        string[] tokens = PlayerPrefsX.GetStringArray("user_account_tokens");
        // With a missing or empty token array no panels are created, and the old ones are already
        // gone.
        if (tokens == null || tokens.Length == 0)
        {
        }
        else
        {
            foreach (string token in tokens)
            {
                // One panel per stored token; the prefab must carry a PanelUserSetPosAndValue
                // component.
                Transform newPrefab = Instantiate(this.prefab);
                // Set setPosAndValue
                var setPosAndValue = newPrefab.GetComponent<PanelUserSetPosAndValue>();
                setPosAndValue.SetText(token);
                this.instances.Add(newPrefab);
            }
        }
        Debug.Log("refreshed");
    }
}
