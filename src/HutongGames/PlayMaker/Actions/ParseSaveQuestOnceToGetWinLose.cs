/*
 * Saves the cached quest once after touching a throwaway field, and queues the save task for the
 * matching verify step.
 */
using Parse;
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class ParseSaveQuestOnceToGetWinLose : FsmStateAction
    {
        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();

            main.Log("Saving quest once to update win lose status");

            ParseObject quest = main.GetQuestObject();

            try
            {
                // A fresh GUID differs from any earlier value, so the quest always has a changed
                // field to send.
                string rand = Guid.NewGuid().ToString();
                quest["JustToForceSave"] = rand;
            }
            catch (Exception e)
            {
                main.Log(e.Message);
            }

            // This runs even if setting the field above threw; such an exception is only logged.
            quest.SaveAsync().ContinueWith(t =>
            {
                main.QueueEvent(new ParseDoneEvent(EVENT_ID.SAVE_QUEST_ONCE_TO_GET_WIN_LOSE, t));
            });
        }
    }
}
