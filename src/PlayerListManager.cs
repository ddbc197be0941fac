/*
 * Fills a fixed pool of prebuilt row components for a list and sizes the list's RectTransform to
 * the rows in use. Awake reads the row height from the first item and clears everything. Add
 * writes the next free row and Clear blanks all rows, and both then call Resize.
 */
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public struct PlayerListItemData
{
    public PlayerListItemData(string rank = "", string name = "", string stat = "", string contributes = "")
    {
        Rank = rank;
        Name = name;
        Stat = stat;
        Contributes = contributes;
    }

    public string Rank { get; set; }
    
    public string Name { get; set; }
    
    public string Stat { get; set; }
    
    public string Contributes { get; set; }
}

public class PlayerListItem : MonoBehaviour 
{
    public Text txtRank;
    public Text txtName;
    public Text txtStat;
    public Text txtContributes;

    public void Clear()
    {
        txtRank.text = string.Empty;
        txtName.text = string.Empty;
        txtStat.text = string.Empty;
        txtContributes.text = string.Empty;
    }
}

public class PlayerListManager : MonoBehaviour
{
    public PlayerListItem[] items;
    private int activeItemCount;
    RectTransform rect;
    RectTransform parentRect;

    float ITEM_HEIGHT;

    private void Awake()
    {
        rect = GetComponent<RectTransform>();
        parentRect = transform.parent.GetComponent<RectTransform>();

        if (items.Length > 0)
        {
            PlayerListItem e = items[0];
            RectTransform re = e.GetComponent<RectTransform>();
            if (re != null)
            {
                // If items is empty or the first item has no RectTransform, ITEM_HEIGHT stays 0.
                ITEM_HEIGHT = re.sizeDelta.y;
            }
        }

        Clear();
    }

    void Resize()
    {
        // Height is used rows times row height minus the parent's height: 5 rows of 40 under a
        // parent 150 high give 200 − 150 = 50.
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, activeItemCount * ITEM_HEIGHT - parentRect.sizeDelta.y);
    }

    public void Clear()
    {
        // rect is null until Awake has run, so a Clear before that does nothing.
        if (rect == null)
        {
            return;
        }
        foreach (PlayerListItem item in items)
        {
            item.Clear();
        }
        activeItemCount = 0;
        Resize();
    }

    public void Add(string rank, string name, string stat, string contribute)
    {
        // When every row is in use, the count is pulled back to the last index, so later adds
        // overwrite the last row; with 3 items, a fourth Add rewrites items[2] and the count stays
        // 3.
        if (activeItemCount >= items.Length)
        {
            activeItemCount = items.Length - 1;
        }

        PlayerListItem toUse = items[activeItemCount++];
        
        toUse.txtRank.text = rank;
        toUse.txtName.text = name;
        toUse.txtStat.text = stat;
        toUse.txtContributes.text = contribute;

        Resize();
    }

}
