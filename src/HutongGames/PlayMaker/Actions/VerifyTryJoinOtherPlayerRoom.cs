/*
 * Checks whether the current user ended up in the cached room after a join attempt. The queued
 * event must be JOIN_ROOM_TRY_JOIN and must not have faulted. After that, the cached quest object,
 * not the task, is read for its joined players and its player limit. Success needs both keys
 * present, a joined count within the limit and the user's object id among the joined players;
 * every other path logs and fires failure.
 */
using Parse;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifyTryJoinOtherPlayerRoom : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            ParseObject questObject = main.GetQuestObject();
            ParseDoneEvent evt = main.evt;

            if (evt.eventID != EVENT_ID.JOIN_ROOM_TRY_JOIN)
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

            if (questObject.ContainsKey("playersJoinedPO") && questObject.ContainsKey("maxPlayer"))
            {
                // The list constructor copies the stored players, so the checks below work on a
                // snapshot.
                List<ParseUser> playersJoinedPO = new List<ParseUser>(questObject.Get<IList<ParseUser>>("playersJoinedPO"));
                int maxPlayers = questObject.Get<int>("maxPlayer");

                // The test uses <=, so a room exactly at its limit passes. With maxPlayer 4, four
                // joined users pass, while a fifth makes the count 5 and fails.
                if (playersJoinedPO.Count <= maxPlayers)
                {
                    bool didJoinedRoom = false;
                    foreach (var user in playersJoinedPO)
                    {
                        // Users are matched by ObjectId rather than by object reference.
                        if (user.ObjectId == ParseUser.CurrentUser.ObjectId)
                        {
                            didJoinedRoom = true;
                            break;
                        }
                    }
                    if (didJoinedRoom)
                    {
                        main.Log("Room " + questObject.ObjectId + " current status after joining: " + playersJoinedPO.Count + " / " + maxPlayers);
                        Fsm.Event(successful);
                        return;
                    }
                    else
                    {
                        main.Log("THIS SHOULD NOT HAPPEN, the atomic array should contain the user at the end of the array, even if they are outside max player range.");
                    }
                }

            }

            main.Log("Unable to join, room is full or key not found.");
            Fsm.Event(failure);
        }
    }
}
