/*
 * Deactivates its GameObject on the first frame in which the PlayerPrefs int named by pref equals
 * 1.
 */
using UnityEngine;

public class HideIfPrefIsOne : MonoBehaviour {
    public string pref;

	void Start () {
    }

    void OnEnable()
    {
        
    }
    
    void Update () {
	    if (PlayerPrefs.GetInt(pref, 0) == 1)
        {
            gameObject.SetActive(false);
        }
	}
}
