/*
 * A button handler that only logs an error when invoked.
 */
using UnityEngine;

public class CreateNewUserAccount : MonoBehaviour
{
    public InitUser initUser;

    public void DoCreateUserAccount()
    {
        Debug.LogError("This feature is not available yet.");
    }
}
