/*
 * Tracks whether a button is taken or highlighted and shows it through its background Image color:
 * red for taken, green for highlighted, gray for neither.
 */
using UnityEngine;
using DG.Tweening;

public class ButtonController : MonoBehaviour
{
    UnityEngine.UI.Image bg;
    bool isHighlighted_;
    bool isTaken_;

	// Use this for initialization
	void Awake ()
    {
        // Red, Highlight and Normal all write to bg, so Awake has to run before any of them.
        this.bg = GetComponent<UnityEngine.UI.Image>();
	}

    public void Red()
    {
        // Each setter clears the other flag, so at most one of taken and highlighted is true.
        this.isTaken_ = true;
        this.isHighlighted_ = false;
        this.bg.color = Color.red;
    }

    public bool IsTaken()
    {
        return this.isTaken_;
    }
    public bool IsHighlighted()
    {
        return this.isHighlighted_;
    }

    public void Highlight()
    {
        this.isHighlighted_ = true;
        this.isTaken_ = false;
        this.bg.color = Color.green;
    }

    public void Normal()
    {
        this.isHighlighted_ = false;
        this.isTaken_ = false;
        this.bg.color = Color.gray;
    }
}
