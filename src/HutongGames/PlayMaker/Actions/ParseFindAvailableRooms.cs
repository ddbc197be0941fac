/*
 * Starts an asynchronous query for open quest rooms and queues the finished task on the
 * QuestManager as FIND_AVAILABLE_ROOM. It fires no FSM event itself.
 */
using HutongGames.PlayMaker;
using Parse;
using UnityEngine;
using System.Linq;

namespace HutongGames.PlayMaker.Actions
{
    public class ParseFindAvailableRooms : FsmStateAction
    {
        public override void OnEnter()
        {
            var main = QuestManagerCache.GetMain();
            main.Log("Finding other player available instances...");
            // A room is open when it has no win, lose or roomIsFull field. Rooms come oldest
            // first, so older rooms fill before newer ones.
            var query = QuestQuery.QuestRetrieveQuery().WhereDoesNotExist("win").WhereDoesNotExist("lose").WhereDoesNotExist("roomIsFull").OrderBy("createdAt");
            query.FindAsync().ContinueWith(t =>
            {
                main.QueueEvent(new ParseDoneEvent(EVENT_ID.FIND_AVAILABLE_ROOM, t));
            });
        }
    }
}
