/*
 * Passes the text of a UI Text to QuestManager.JoinQuest when invoked.
 */
using UnityEngine;

public class JoinQuest : MonoBehaviour
{
    public UnityEngine.UI.Text txtUri;

    public void DoJoinQuest()
    {
        QuestManager.Instance.JoinQuest(this.txtUri.text);
    }
}
