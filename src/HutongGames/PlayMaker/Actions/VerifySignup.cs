/*
 * Treats the sign-up as failed if the queued task faulted, carries an exception or left
 * ParseUser.CurrentUser null; otherwise it fires success.
 */
using Parse;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifySignup : FsmStateAction
    {
        private ParseNewPerspective main;
        public FsmEvent success;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseDoneEvent evt = main.evt;

            // A plain Task cast is enough, since no result is read from the sign-up task.
            Task lastTask = evt.task as Task;
            if (lastTask.IsFaulted || lastTask.Exception != null || ParseUser.CurrentUser == null)
            {
                Fsm.Event(failure);
            }
            else
            {
                Fsm.Event(success);
            }
        }
    }
}
