using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Parse;

/// <summary>
/// Logs in with the typed name, which is also the password.
/// </summary>
public class LoginWithAnyUsername : MonoBehaviour
{
    public InputField txtUsername;

    public void DoLogin()
    {
        string username = txtUsername.text;
        ParseUser.LogInAsync(username, username).ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                Debug.LogError("Login failed: " + username);
            }
            else
            {
                Debug.Log("Logged in as " + username);
            }
        });
    }
}
