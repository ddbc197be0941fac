/*
 * Accepts the quest refetch only when the event id matches and the fetch did not fault. It then
 * replaces the cached quest with the fetched object.
 */
using Parse;
using System.Threading.Tasks;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifyJoinRoomRefreshCurrentQuestObject : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseDoneEvent evt = main.evt;

            if (evt.eventID != EVENT_ID.JOIN_ROOM_REFRESH_CURRENT_QUEST_OBJECT)
            {
                Fsm.Event(failure);
                return;
            }

            Task<ParseObject> task = evt.task as Task<ParseObject>;
            if (task.IsFaulted)
            {
                Fsm.Event(failure);
                return;
            }

            // From here on, GetQuestObject returns the fetched copy rather than the object it was
            // fetched from.
            main.SetQuestObject(task.Result);

            Fsm.Event(successful);
        }
    }
}
