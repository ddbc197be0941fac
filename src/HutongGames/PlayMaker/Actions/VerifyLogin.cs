/*
 * Decides the login outcome from the last queued task and the current user. It fires failure if
 * the task faulted, holds an exception or left no signed-in user; otherwise it fires success.
 */
using Parse;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifyLogin : FsmStateAction
    {
        private ParseNewPerspective main;
        public FsmEvent success;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseDoneEvent evt = main.evt;

            Task<ParseUser> lastTask = evt.task as Task<ParseUser>;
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
