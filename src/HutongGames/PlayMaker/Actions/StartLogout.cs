/*
 * Starts a logout and queues the finished task as a LOGOUT event. VerifyLogout then decides the
 * outcome by whether a user is still signed in.
 */
using Parse;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class StartLogout : FsmStateAction
    {
        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();

            Debug.Log("Logging out...");

            ParseUser.LogOutAsync().ContinueWith(t =>
            {
                main.QueueEvent(new ParseDoneEvent(EVENT_ID.LOGOUT, t));
            });
        }
    }
}
