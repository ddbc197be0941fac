/*
 * Shows a growing list of text rows built from one prefab, and reuses rows already created after
 * Clear. Add fills the next free slot and creates a child only when every slot is in use. It can
 * also shift existing rows down so the newest sits on top. Clear and Add both end by setting the
 * panel height to the number of active rows times the prefab's height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MessageListManager : MonoBehaviour
{
    #region PUBLIC_VARIABLES
    public Transform prefab;
    #endregion PUBLIC_VARIABLES

    #region PRIVATE_VARIABLES
    private List<Text> listTextItems;
    private RectTransform rect;
    private float ITEM_HEIGHT;
    /// <summary>
    /// Number of slots in use. Add fills slots at or past this index before it creates new ones.
    /// </summary>
    private int currentActiveItem;
    #endregion PRIVATE_VARIABLES

    #region PUBLIC_METHODS
    #endregion PUBLIC_METHODS

    #region PRIVATE_METHODS
    private void Awake()
    {
        listTextItems = new List<Text>();
        rect = GetComponent<RectTransform>();
        // Row height is taken from the prefab, so every row is as tall as the prefab.
        ITEM_HEIGHT = prefab.GetComponent<RectTransform>().sizeDelta.y;
        Clear();
    }

    private void Resize()
    {
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, currentActiveItem * ITEM_HEIGHT);
    }

    public void Clear()
    {
        // Returns early when Clear is called before Awake has fetched the RectTransform.
        if (rect == null)
        {
            return;
        }

        foreach (Text t in listTextItems)
        {
            t.text = string.Empty;
        }

        currentActiveItem = 0;
        Resize();
    }

    public void Add(string msg, bool fromTop = false)
    {
        if (currentActiveItem + 1 > listTextItems.Count)
        {
            //instantiate
            Transform instance = Instantiate(prefab);
            instance.SetParent(transform);
            RectTransform rect = instance.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(0, ITEM_HEIGHT);
            // A new row sits its index times the row height below the top; for example, index 3
            // sits at -3 * ITEM_HEIGHT.
            rect.anchoredPosition = new Vector2(0, listTextItems.Count * -ITEM_HEIGHT);
            rect.localScale = Vector3.one;
            instance.localPosition = new Vector3(instance.localPosition.x, instance.localPosition.y, 0);
            Text instanceText = instance.GetComponent<Text>();
            instanceText.text = msg;
            listTextItems.Add(instanceText);
        }
        else
        {
            //replace
            Text t = listTextItems[currentActiveItem];
            t.text = msg;
        }
        currentActiveItem++;

        if (fromTop == true)
        {
            // Trace with rows A and B and Add("C", true): C goes into slot 2, then slot 2 takes B,
            // slot 1 takes A and slot 0 takes C, giving C, A, B.
            for (int i = currentActiveItem - 2; i >= 0; i--)
            {
                int dst = i + 1;
                listTextItems[dst].text = listTextItems[i].text;
            }
            listTextItems[0].text = msg;
        }
        

        Resize();
    }
    #endregion PRIVATE_METHODS
}
