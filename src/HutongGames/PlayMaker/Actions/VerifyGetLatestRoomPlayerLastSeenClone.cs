/*
 * Accepts the queued event only when it comes from the room-player-last-seen query and the task
 * did not fault. It then hands the found rows to SetRoomPlayerLastSeenClone and fires successful.
 */
using UnityEngine;
using System.Collections;
using Parse;
using System.Collections.Generic;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class VerifyGetLatestRoomPlayerLastSeenClone : FsmStateAction
	{
	
		public FsmEvent successful;
		public FsmEvent failure;

		public VerifyGetLatestRoomPlayerLastSeenClone() 
		{
		}
		
		
		public override void OnEnter() 
		{
			QuestManager main = QuestManagerCache.GetMain();
			ParseDoneEvent evt = main.evt;

			if (evt.eventID != EVENT_ID.GET_LATEST_ROOM_PLAYER_LAST_SEEN_CLONE) 
			{
				Fsm.Event(failure);
				return;
			}

			// The cast matches the Task<IEnumerable<ParseObject>> from FindAsync in
			// ParseGetLatestRoomPlayerLastSeenClone.
			var t = (evt.task as System.Threading.Tasks.Task<IEnumerable<ParseObject>>);
			
			
			if (t.IsFaulted) 
			{
				Fsm.Event(failure);
				return;
			}
			
			// An empty result is still stored, because finding no rows is not a fault.
			main.SetRoomPlayerLastSeenClone(t.Result);

			Fsm.Event(successful);
			
		}
	}
}
