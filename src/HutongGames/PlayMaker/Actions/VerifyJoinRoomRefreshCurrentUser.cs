/*
 * Confirms that the queued event is the user refetch and that it did not fault, then fires
 * successful. Nothing from the fetched user is stored here.
 */
using Parse;
using System.Threading.Tasks;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifyJoinRoomRefreshCurrentUser : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseDoneEvent evt = main.evt;

            if (evt.eventID != EVENT_ID.JOIN_ROOM_REFRESH_CURRENT_USER)
            {
                Fsm.Event(failure);
                return;
            }

            // Only IsFaulted is read from this task.
            Task<ParseUser> task = evt.task as Task<ParseUser>;
            if (task.IsFaulted)
            {
                Fsm.Event(failure);
                return;
            }

            Fsm.Event(successful);
        }
    }
}
