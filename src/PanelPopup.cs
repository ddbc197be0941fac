/*
 * A popup panel holding a text field, shown or hidden by switching its GameObject on and off.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelPopup : MonoBehaviour
{
    public Text text;

    public void ShowUp()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
