/*
 * A PlayMaker action that fires successful when the SAVE_USER_NICKNAME task completed without
 * fault. It fires failure when the task faulted or the pending event belongs to another request.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Threading.Tasks;
using Parse;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifySaveUserNickname : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            var main = QuestManagerCache.GetMain();
            main.Log("Verifying save nickname...");
            var evt = main.evt;
            if (evt.eventID == EVENT_ID.SAVE_USER_NICKNAME)
            {
                // A plain Task is enough here, since only the fault status is read and no result
                // value.
                var task = evt.task as Task;
                if (task.IsFaulted == true)
                {
                    Fsm.Event(this.failure);
                }
                else
                {
                    Fsm.Event(this.successful);
                }
            }
            else
            {
                Fsm.Event(this.failure);
            }
        }
    }
}
