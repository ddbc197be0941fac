/*
 * Starts a query for every last-seen row tied to the cached quest's object id and queues the
 * finished task for a verify step. With no cached quest, it fires failure instead.
 */
using Parse;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class ParseJoinRoomGetPlayerLastSeen : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseObject active = main.GetQuestObject();
            if(active == null)
            {
                Fsm.Event(failure);
                return;
            }
            main.Log("Refreshing room player last seen...");
            ParseObject.GetQuery(MultiplayerConst.Get.ROOM_PLAYER_LAST_SEEN_TABLE)
                .WhereEqualTo("roomInstanceID", active.ObjectId)
                .FindAsync().ContinueWith(t =>
                {
                    main.QueueEvent(new ParseDoneEvent(EVENT_ID.JOIN_ROOM_GET_PLAYER_LAST_SEEN, t));
                });
            // This fires as soon as the query starts, so successful only means the request went
            // out; the query's outcome arrives later through the queued event.
            Fsm.Event(successful);
        }
    }
}
