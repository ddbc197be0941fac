/*
 * Checks the queued result of saving the user's active-quest pointer. The event id must be
 * SAVE_PLAYER_ACTIVE_QUEST and the save must not have faulted; otherwise failure fires.
 */
using Parse;
using System.Threading.Tasks;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifySavePlayerActiveQuest : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseDoneEvent evt = main.evt;

            if (evt.eventID != EVENT_ID.SAVE_PLAYER_ACTIVE_QUEST)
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
