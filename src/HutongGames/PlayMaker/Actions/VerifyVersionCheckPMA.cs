/*
 * Validates the VERSION_CHECK result by reading the settings row's version column and comparing it
 * with EXPECTED_SERVER_VERSION from MultiplayerConst. Success needs a fetch that did not fault,
 * the column present and an exact string match. A fault, a missing column or any other value fires
 * failure.
 */
using Parse;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifyVersionCheckPMA : FsmStateAction
    {
        public FsmEvent success;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseDoneEvent evt = main.evt;

            // For any other event id, this action fires no FSM event at all.
            if (evt.eventID == EVENT_ID.VERSION_CHECK)
            {
                Task<ParseObject> task = evt.task as Task<ParseObject>;
                if (task.IsFaulted)
                {
                    Fsm.Event(failure);
                    return;
                }
                else
                {
                    ParseObject result = task.Result;
                    // A missing version column fails the check.
                    if (result.ContainsKey(MultiplayerConst.Get.SERVER_VER_COL_NAME))
                    {
                        string val = result.Get<string>(MultiplayerConst.Get.SERVER_VER_COL_NAME);
                        // This is plain string equality, so case must match exactly: "Rev.0" would
                        // not equal "rev.0".
                        if (val == MultiplayerConst.Get.EXPECTED_SERVER_VERSION)
                        {
                            Debug.Log("Version check successful and valid!");
                            Fsm.Event(success);
                            return;
                        }
                        else
                        {
                            Debug.Log("Version mismatch");
                            Fsm.Event(failure);
                            return;
                        }
                    }
                    Fsm.Event(failure);
                }
            }
        }
    }
}
