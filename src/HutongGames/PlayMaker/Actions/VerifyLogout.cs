/*
 * Judges a logout by whether a user with an object id is still signed in, not by the task alone.
 */
using Parse;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifyLogout : FsmStateAction
    {
        public FsmEvent success;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseDoneEvent evt = main.evt;

            Task lastTask = evt.task as Task;
            if (lastTask.IsFaulted || lastTask.Exception != null || ParseUser.CurrentUser != null)
            {
                // A faulted task with no current user fires success, and so does a user without an
                // ObjectId. Only a user still holding an ObjectId fires failure.
                if (ParseUser.CurrentUser != null && ParseUser.CurrentUser.ObjectId != null)
                {
                    Fsm.Event(failure);
                }
                else
                {
                    Fsm.Event(success);
                }
            }
            else
            {
                Fsm.Event(success);
            }
        }
    }
}
