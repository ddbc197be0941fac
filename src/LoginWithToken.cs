/*
 * A UI hook whose DoLogin only logs an error and performs no login.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoginWithToken : MonoBehaviour
{
    public Text txtToken;

    public void DoLogin()
    {
        Debug.LogError("This feature is not available yet");
    }
}
