using UnityEngine;

public class DisableForTutorialAndHeli : MonoBehaviour {

    // Use this for initialization
    void Start ()
    {
        // Hidden until the tutorial is completed, and always hidden in game mode 4.
        if(PlayerPrefs.GetInt("TutorialCompleted", 0) != 1 || GameSettings.Instance.GetGameMode() == 4)
        {
            gameObject.SetActive(false);
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
