/*
 * Buys the inspector-set item through IAPManager, but only while this component is enabled.
 */
using UnityEngine;

public class IAPButtonClick : MonoBehaviour
{
    public IAPManager.ITEM_CODE code;

	// Use this for initialization
	void Start ()
    {
	
	}

    public void DoBuy()
    {
        if (this.enabled == true)
        {
            IAPManager.Instance.DoBuy(this.code);
        }
    }
}
