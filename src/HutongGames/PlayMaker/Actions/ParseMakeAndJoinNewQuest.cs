/*
 * Creates an empty quest row and makes it the cached quest at once, then saves it and queues the
 * result as SAVE_NEW_QUEST_INSTANCE.
 */
using Parse;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class ParseMakeAndJoinNewQuest : FsmStateAction
    {
        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();

            main.Log("Making new quest instance...");

            ParseObject quest = new ParseObject(MultiplayerConst.Get.QUEST_1_USER_TABLE);
            // The object has no ObjectId until the save succeeds, so steps that need its id must
            // wait for the verify step.
            main.SetQuestObject(quest);

            quest.SaveAsync().ContinueWith(t =>
            {
                main.QueueEvent(new ParseDoneEvent(EVENT_ID.SAVE_NEW_QUEST_INSTANCE, t));
            });
        }
    }
}
