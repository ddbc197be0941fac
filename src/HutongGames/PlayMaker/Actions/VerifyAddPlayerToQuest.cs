/*
 * Reads the last queued Parse result from QuestManager. It fires successful only if that result is
 * the ADD_PLAYER_TO_QUEST event and its save did not fault; anything else fires failure.
 */
using Parse;
using System.Threading.Tasks;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifyAddPlayerToQuest : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseDoneEvent evt = main.evt;

            if (evt.eventID != EVENT_ID.ADD_PLAYER_TO_QUEST)
            {
                Fsm.Event(failure);
                return;
            }

            // The base Task type is enough here, because only the fault state is checked.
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
