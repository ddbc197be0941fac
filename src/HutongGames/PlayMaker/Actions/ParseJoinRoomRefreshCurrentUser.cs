/*
 * Re-fetches the signed-in user and queues the finished task as a JOIN_ROOM_REFRESH_CURRENT_USER
 * event. ParseUser.CurrentUser must be set, and no FSM event fires here.
 */
using Parse;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class ParseJoinRoomRefreshCurrentUser : FsmStateAction
    {
        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            main.Log("Refreshing current player...");
            ParseUser.CurrentUser.FetchAsync().ContinueWith(t =>
            {
                main.QueueEvent(new ParseDoneEvent(EVENT_ID.JOIN_ROOM_REFRESH_CURRENT_USER, t));
            });
        }
    }
}
