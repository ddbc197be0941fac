/*
 * Accepts the queued event only when it comes from the quest fetch and the task did not fault. It
 * then stores the fetched object as the quest clone through SetQuestObjectClone and fires
 * successful.
 */
using UnityEngine;
using Parse;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class VerifyGetLatestQuestObjectClone : FsmStateAction
	{
	
		public FsmEvent successful;
		public FsmEvent failure;

		public VerifyGetLatestQuestObjectClone() 
		{
		}
		
		
		public override void OnEnter() 
		{
			QuestManager main = QuestManagerCache.GetMain();
			ParseDoneEvent evt = main.evt;

			if (evt.eventID != EVENT_ID.GET_LATEST_QUEST_OBJECT_CLONE) 
			{
				Fsm.Event(failure);
				return;
			}

			// The cast matches the Task<ParseObject> from GetAsync in
			// ParseGetLatestQuestObjectClone.
			var t = (evt.task as System.Threading.Tasks.Task<ParseObject>);

			if (t.IsFaulted) 
			{
				Fsm.Event(failure);
				return;
			}

			main.SetQuestObjectClone(t.Result);

			Fsm.Event(successful);
			
		}
	}
}
