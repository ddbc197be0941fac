/*
 * Re-fetches the cached quest by its object id through QuestQuery and queues the task. Failure
 * fires at once when no quest is cached.
 */
using Parse;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class ParseJoinRoomRefreshCurrentQuestObject : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseObject active = main.GetQuestObject();
            if (active == null)
            {
                Fsm.Event(failure);
                return;
            }
            main.Log("Refreshing current quest object...");
            QuestQuery.QuestRetrieveQuery().GetAsync(active.ObjectId).ContinueWith(t =>
            {
                main.QueueEvent(new ParseDoneEvent(EVENT_ID.JOIN_ROOM_REFRESH_CURRENT_QUEST_OBJECT, t));
            });
            // Success fires before the fetch ends; only the matching verify step stores the
            // refreshed object.
            Fsm.Event(successful);
        }
    }
}
