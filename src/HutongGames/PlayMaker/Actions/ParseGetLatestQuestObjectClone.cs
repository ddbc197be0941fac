/*
 * Fetches a fresh copy of the current quest object by its ObjectId. The finished task is queued on
 * QuestManager as a GET_LATEST_QUEST_OBJECT_CLONE event for VerifyGetLatestQuestObjectClone.
 */
using UnityEngine;
using Parse;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class ParseGetLatestQuestObjectClone : FsmStateAction
	{
	
		public FsmEvent successful;
		public FsmEvent failure;

		public ParseGetLatestQuestObjectClone()
		{
			
		}
		
		
		public override void OnEnter() 
		{
			QuestManager main = QuestManagerCache.GetMain();
			ParseObject po = main.GetQuestObject();

			// With no quest object, failure fires and no query is sent.
			if (po == null) {
				Fsm.Event(failure);
				return;
			}
			
			Debug.Log("Refreshing current quest object (back buffer)...");
			QuestQuery.QuestRetrieveQuery()
				.GetAsync(po.ObjectId)
				.ContinueWith(t => {
					
					main.QueueEvent(new ParseDoneEvent(EVENT_ID.GET_LATEST_QUEST_OBJECT_CLONE, t));
					
				});
			// This fires as soon as the query starts, before it completes; the result arrives
			// later through the queued event.
			Fsm.Event(successful);
		}

	}
}
