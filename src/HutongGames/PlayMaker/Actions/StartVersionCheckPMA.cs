/*
 * Fetches the server settings row by its fixed id from MultiplayerConst and queues the task as a
 * VERSION_CHECK event. VerifyVersionCheckPMA then compares the row's version column.
 */
using Parse;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class StartVersionCheckPMA : FsmStateAction
    {
        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            Debug.Log("Checking version differences...");
            var query = ParseObject.GetQuery(MultiplayerConst.Get.SERVER_SETTING_TABLE);

            query.GetAsync(MultiplayerConst.Get.SERVER_SETTING_ID).ContinueWith(t =>
            {
                main.QueueEvent(new ParseDoneEvent(EVENT_ID.VERSION_CHECK, t));
            });
        }
    }
}
