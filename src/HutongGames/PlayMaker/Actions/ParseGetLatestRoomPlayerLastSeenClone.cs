/*
 * Queries the room-player-last-seen table for rows whose roomInstanceID equals the current quest
 * object's ObjectId. The finished task is queued for VerifyGetLatestRoomPlayerLastSeenClone.
 */
using UnityEngine;
using Parse;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class ParseGetLatestRoomPlayerLastSeenClone : FsmStateAction
	{
	
		public FsmEvent successful;
		public FsmEvent failure;
		
		public ParseGetLatestRoomPlayerLastSeenClone()
		{
			
		}
		
		public override void OnEnter() 
		{
			QuestManager main = QuestManagerCache.GetMain();
			ParseObject po = main.GetQuestObject();
			
			// With no quest object there is no room id to match, so failure fires and nothing is
			// queried.
			if (po == null) {
				Fsm.Event(failure);
				return;
			}

			Debug.Log("Refreshing room player last seen (back buffer)...");
			ParseObject.GetQuery(MultiplayerConst.Get.ROOM_PLAYER_LAST_SEEN_TABLE)
				.WhereEqualTo("roomInstanceID", po.ObjectId)
				.FindAsync()
				.ContinueWith(t => {

				main.QueueEvent(new ParseDoneEvent(EVENT_ID.GET_LATEST_ROOM_PLAYER_LAST_SEEN_CLONE, t));
				
			});
			// successful means only that the query was started; its rows come back through the
			// queued event.
			Fsm.Event(successful);
		}

	}
}
