/*
 * Checks that the last queued result is the last-seen query. On success it hands the returned rows
 * to QuestManager before firing successful; a wrong event or a faulted query fires failure.
 */
using Parse;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifyJoinRoomGetPlayerLastSeen : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseDoneEvent evt = main.evt;

            if (evt.eventID != EVENT_ID.JOIN_ROOM_GET_PLAYER_LAST_SEEN)
            {
                Fsm.Event(failure);
                return;
            }

            Task<IEnumerable<ParseObject>> task = evt.task as Task<IEnumerable<ParseObject>>;
            if (task.IsFaulted)
            {
                Fsm.Event(failure);
                return;
            }

            // Result is read only after the fault check, because reading Result on a faulted task
            // throws.
            main.SetRoomPlayerLastSeen(task.Result);

            Fsm.Event(successful);
        }
    }
}
