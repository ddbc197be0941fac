/*
 * A PlayMaker action that sorts the GET_ACTIVE_QUEST result into three outcomes. It fires
 * successful when the fetch did not fault, and invalidQuestId when any inner error is a Parse
 * ObjectNotFound, meaning the stored quest id matches no object. Any other error, or a different
 * event id, fires failure.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;
using System.Threading.Tasks;
using Parse;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifyGetActiveQuest : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;
        public FsmEvent invalidQuestId;

        public override void OnEnter()
        {
            var main = QuestManagerCache.GetMain();
            main.Log("Verifying active quest...");
            var evt = main.evt;
            // The event id check keeps results queued by other requests away from the
            // Task<ParseObject> cast below.
            if (evt.eventID == EVENT_ID.GET_ACTIVE_QUEST)
            {
                var task = evt.task as Task<ParseObject>;
                if (task.IsFaulted == true)
                {
                    try
                    {
                        // ObjectNotFound fires invalidQuestId; other Parse errors fire failure, and an
                        // error that is not a ParseException makes the cast throw, which the catch
                        // turns into failure.
                        foreach (var e in task.Exception.InnerExceptions)
                        {
                            ParseException parseEx = (ParseException)e;
                            // The first ObjectNotFound returns at once. Earlier Parse errors with
                            // other codes are passed over.
                            if (parseEx.Code == ParseException.ErrorCode.ObjectNotFound)
                            {
                                // Invalid data.
                                main.Log("Quest Id is bogus");
                                Fsm.Event(this.invalidQuestId);
                                return;
                            }
                        }
                        Fsm.Event(this.failure);
                    }
                    catch (Exception ex)
                    {
                        main.Log("Exception while processing exception (VerifyGetActiveQuest): " + ex.Message);
                        Fsm.Event(this.failure);
                    }
                }
                else
                {
                    // A task that did not fault is accepted without looking at the returned
                    // object.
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
