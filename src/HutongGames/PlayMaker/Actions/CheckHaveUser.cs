/*
 * A PlayMaker action that fires successful when a Parse user is logged in, meaning CurrentUser is
 * non-null, and failure otherwise.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Parse;

namespace HutongGames.PlayMaker.Actions
{
    public class CheckHaveUser : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            var main = QuestManagerCache.GetMain();
            main.Log("Check have user...");
            if (ParseUser.CurrentUser != null)
            {
                Fsm.Event(this.successful);
            }
            else
            {
                Fsm.Event(this.failure);
            }
        }
    }
}
