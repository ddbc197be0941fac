/*
 * Points the signed-in user's active-quest column at the cached quest, saves the user and queues
 * the outcome for the matching verify step.
 */
using Parse;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class ParseSavePlayerActiveQuest : FsmStateAction
    {
        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseObject quest = main.GetQuestObject();
            ParseUser user = ParseUser.CurrentUser;

            main.Log("Saving player active quest...");

            // The column name is read from MultiplayerConst, so that component must already have
            // woken.
            user[MultiplayerConst.Get.QUEST_1_CURRENT_ACTIVE_INSTANCE] = quest;

            user.SaveAsync().ContinueWith(t =>
            {
                main.QueueEvent(new ParseDoneEvent(EVENT_ID.SAVE_PLAYER_ACTIVE_QUEST, t));
            });
        }
    }
}
