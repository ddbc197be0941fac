/*
 * Loads the scene named in the inspector when Go is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class GotoScene : MonoBehaviour
{
    public string sceneName;

    public void Go()
    {
        Application.LoadLevel(this.sceneName);
    }
}
