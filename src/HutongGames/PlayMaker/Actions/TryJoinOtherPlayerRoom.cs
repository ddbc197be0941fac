/*
 * A PlayMaker action that consumes the FIND_AVAILABLE_ROOM result and joins the first room, in
 * query order, that has a maxPlayer field and fewer joined players than that. Joining points the
 * current user's active-instance key at the room, appends the user to the room's playersJoinedPO
 * list, caches the room, and saves user and room together. The save is queued as
 * JOIN_ROOM_TRY_JOIN. A faulted query or a different event id fires failure, and finding no
 * joinable room fires allRoomsAreFull. A successful join fires no event here; the queued save
 * result drives the next step.
 */
using HutongGames.PlayMaker;
using System.Threading.Tasks;
using Parse;
using UnityEngine;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
    public class TryJoinOtherPlayerRoom : FsmStateAction
    {
        public FsmEvent failure;
        public FsmEvent allRoomsAreFull;

        /// <summary>
        /// playerCount and maxPlayer appear only in the log message.
        /// </summary>
        void JoinTheRoom(QuestManager main, ParseObject room, int playerCount, int maxPlayer)
        {
            main.Log(string.Format("Try Join Room {0} {1}/{2}...", room.ObjectId, playerCount, maxPlayer));
            // Give current player an ID for joined room.
            ParseUser.CurrentUser[MultiplayerConst.Get.QUEST_1_CURRENT_ACTIVE_INSTANCE] = room;
            // Add my user to the list of users
            room.AddToList("playersJoinedPO", ParseUser.CurrentUser);
            // The room is cached before the save completes, so later states can read it straight
            // away.
            main.SetQuestObject(room);

            var listToSave = new List<ParseObject>();
            listToSave.Add(ParseUser.CurrentUser);
            listToSave.Add(room);
            listToSave.SaveAllAsync().ContinueWith(t2 =>
            {
                main.QueueEvent(new ParseDoneEvent(EVENT_ID.JOIN_ROOM_TRY_JOIN, t2));
            });
        }

        /// <summary>
        /// Joins the first found room that still has space.
        /// </summary>
        public override void OnEnter()
        {
            var main = QuestManagerCache.GetMain();
            main.Log("Trying to join other player instance (Atomic)...");
            var evt = main.evt;
            if (evt.eventID == EVENT_ID.FIND_AVAILABLE_ROOM)
            {
                var task = evt.task as Task<IEnumerable<ParseObject>>;
                if (task.IsFaulted == true)
                {
                    Fsm.Event(this.failure);
                }
                else
                {
                    var rooms = new List<ParseObject>(task.Result);
                    foreach (var room in rooms)
                    {
                        // A room without playersJoinedPO has never been joined and counts as 0
                        // players. A room lacking maxPlayer matches neither branch and is skipped.
                        if (room.ContainsKey("playersJoinedPO") == false &&
                            room.ContainsKey("maxPlayer") == true) // Empty Room
                        {
                            var maxPlayer = room.Get<int>("maxPlayer");
                            JoinTheRoom(main, room, 0, maxPlayer);

                            // Success exit.
                            return;
                        }
                        else if (room.ContainsKey("playersJoinedPO") == true &&
                            room.ContainsKey("maxPlayer") == true)
                        {
                            var players = new List<ParseUser>(room.Get<IList<ParseUser>>("playersJoinedPO"));
                            var maxPlayer = room.Get<int>("maxPlayer");
                            var playerCount = players.Count;
                            // For example, maxPlayer 4 with 4 joined players is full and the loop
                            // moves on. With 3 joined, the user joins as the fourth.
                            if (playerCount >= maxPlayer)
                            {
                                // Room is full.
                                main.Log("Room " + room.ObjectId + " is full. " + players.Count + "/" + maxPlayer);
                            }
                            else
                            {
                                // Join the room.
                                JoinTheRoom(main, room, playerCount, maxPlayer);

                                // Success exit.
                                return;
                            }
                        }
                    }
                    // No available room.
                    main.Log("All rooms are full.");
                    Fsm.Event(this.allRoomsAreFull);
                }
            }
            else
            {
                Fsm.Event(this.failure);
            }
        }
    }
}
