/*
 * On Start, moves the panel under the object tagged UICanvas and stacks it below earlier panels
 * using the shared QuestManager.instanceCount.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelQuestSetPosAndValue : MonoBehaviour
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
        // For example, with a row height of 40 and a count of 2, the panel sits at y = -80.
        rect.anchoredPosition = new Vector3(0, QuestManager.instanceCount * -rect.sizeDelta.y);
        QuestManager.instanceCount++;
    }
}
