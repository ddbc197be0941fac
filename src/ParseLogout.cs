/*
 * Starts a logout on Awake without waiting for or checking its result.
 */
using Parse;
using UnityEngine;

public class ParseLogout : MonoBehaviour
{
    private void Awake()
    {
        ParseUser.LogOutAsync();
    }
}
