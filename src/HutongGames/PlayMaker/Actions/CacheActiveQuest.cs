/*
 * A PlayMaker action that reads the QuestManager's pending event. If it is a GET_ACTIVE_QUEST
 * fetch that did not fault, the action caches the fetched quest object and fires successful.
 * Otherwise it fires failure.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Threading.Tasks;
using Parse;

namespace HutongGames.PlayMaker.Actions
{
    public class CacheActiveQuest : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            var main = QuestManagerCache.GetMain();
            main.Log("Cache active quest object...");
            var evt = main.evt;
            // Any other event id, such as a result from a different request, counts as failure.
            if (evt.eventID == EVENT_ID.GET_ACTIVE_QUEST)
            {
                var task = evt.task as Task<ParseObject>;
                if (task.IsFaulted == true)
                {
                    Fsm.Event(this.failure);
                }
                else
                {
                    // Cache it.
                    main.SetQuestObject(task.Result);
                    // The quest is cached first so that states reached next can read it through
                    // GetQuestObject.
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
