/*
 * Fires successful only when the last queued event is the new-quest save and that save did not
 * fault. Either mismatch fires failure and leaves the cached quest as it was set before the save.
 */
using Parse;
using System.Threading.Tasks;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifyMakeAndJoinNewQuest : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseDoneEvent evt = main.evt;

            if (evt.eventID != EVENT_ID.SAVE_NEW_QUEST_INSTANCE)
            {
                Fsm.Event(failure);
                return;
            }

            Task lastTask = evt.task as Task;
            if (lastTask.IsFaulted)
            {
                Fsm.Event(failure);
                return;
            }

            Fsm.Event(successful);
        }
    }
}
