/*
 * Re-fetches the current quest object by ObjectId and queues the task as a
 * ROOM_REFRESH_QUEST_OBJECT event. VerifyRoomRefreshQuestObject later replaces the main quest
 * object with the result.
 */
using UnityEngine;
using Parse;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class ParseRoomRefreshQuestObject : FsmStateAction
	{
	
		public FsmEvent successful;
		public FsmEvent failure;

		public ParseRoomRefreshQuestObject()
		{
			
		}
		
		
		public override void OnEnter() 
		{
			QuestManager main = QuestManagerCache.GetMain();
			ParseObject po = main.GetQuestObject();

			// failure fires and no fetch is sent when no quest object is set.
			if (po == null) {
				Fsm.Event(failure);
				return;
			}
			
			Debug.Log("Refreshing current quest object...");
			QuestQuery.QuestRetrieveQuery()
				.GetAsync(po.ObjectId)
				.ContinueWith(t => {
					
					main.QueueEvent(new ParseDoneEvent(EVENT_ID.ROOM_REFRESH_QUEST_OBJECT, t));
					
				});
			// This fires before the fetch completes; the outcome is judged later from the queued
			// event.
			Fsm.Event(successful);
		}

	}
}
