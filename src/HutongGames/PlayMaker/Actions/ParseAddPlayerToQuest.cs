/*
 * Adds the signed-in user to the cached quest as an object id in "players" and as a user pointer
 * in "playersPO", then saves the quest and queues the outcome.
 */
using Parse;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class ParseAddPlayerToQuest : FsmStateAction
    {
        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseObject quest = main.GetQuestObject();

            main.Log("Adding player to quest...");

            // AddUniqueToList skips values already in the list, so entering this state again does
            // not add the player twice.
            quest.AddUniqueToList("players", ParseUser.CurrentUser.ObjectId);
            quest.AddUniqueToList("playersPO", ParseUser.CurrentUser);

            quest.SaveAsync().ContinueWith(t =>
            {
                main.QueueEvent(new ParseDoneEvent(EVENT_ID.ADD_PLAYER_TO_QUEST, t));
            });
        }
    }
}
