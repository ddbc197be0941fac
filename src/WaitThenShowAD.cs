/*
 * Shows a full-screen ad a tenth of a second after the object starts.
 */
using UnityEngine;
using System.Collections;

public class WaitThenShowAD : MonoBehaviour {

	void Start()
	{
		StartCoroutine (ShowADSoon ());
	}
	
	IEnumerator ShowADSoon()
	{
		yield return new WaitForSeconds (0.1F);
		AD.Instance.ShowFullScreenAD ();
	}
}
