/*
 * A show-and-hide input panel whose submit flag records whether it was last closed by Submit, or
 * by Close or Reset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelInput : MonoBehaviour
{
    public bool submit;
    public InputField input;

    public void ShowUp()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
        submit = false;
    }

    public void Submit()
    {
        gameObject.SetActive(false);
        submit = true;
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset.
    /// </summary>
    public void Reset()
    {
        input.text = string.Empty;
        gameObject.SetActive(false);
        submit = false;
    }
}
