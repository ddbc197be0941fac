/*
 * On Start, reparents this panel to the UICanvas-tagged object and places it one row below the
 * previous one, counting with InitUser.instanceCount.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelUserSetPosAndValue : MonoBehaviour
{
    public Text txtToken;

    public void SetText(string text)
    {
        txtToken.text = text;
    }

    private void Start()
    {
        GameObject uiCanvas = GameObject.FindGameObjectWithTag("UICanvas");
        transform.SetParent(uiCanvas.transform, false);
        RectTransform rect = GetComponent<RectTransform>();
        // For example, the first panel (count 0) sits at y = 0 and the next sits one panel height
        // lower.
        rect.anchoredPosition = new Vector3(0, InitUser.instanceCount * -rect.sizeDelta.y);
        InitUser.instanceCount++;
    }
}
