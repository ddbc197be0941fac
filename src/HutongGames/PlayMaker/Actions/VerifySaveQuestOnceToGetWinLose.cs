/*
 * Passes only when the last queued event is the forced quest save and that save finished without a
 * fault. It reads no win or lose value itself.
 */
using Parse;
using System.Threading.Tasks;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifySaveQuestOnceToGetWinLose : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseDoneEvent evt = main.evt;

            if (evt.eventID != EVENT_ID.SAVE_QUEST_ONCE_TO_GET_WIN_LOSE)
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
