using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The login button handler has no body.
/// </summary>
public class LoginWithAnyUsername : MonoBehaviour
{
    public InputField txtUsername;

    public void DoLogin()
    {
    }
}
