/*
 * Accepts the queued event only when it comes from the quest refresh and the task did not fault.
 * It then replaces the main quest object through SetQuestObject and fires successful.
 */
using UnityEngine;
using Parse;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class VerifyRoomRefreshQuestObject : FsmStateAction
	{
	
		public FsmEvent successful;
		public FsmEvent failure;

		public VerifyRoomRefreshQuestObject() 
		{
		}
		
		
		public override void OnEnter() 
		{
			QuestManager main = QuestManagerCache.GetMain();
			ParseDoneEvent evt = main.evt;

			if (evt.eventID != EVENT_ID.ROOM_REFRESH_QUEST_OBJECT) 
			{
				Fsm.Event(failure);
				return;
			}

			// The cast matches the Task<ParseObject> from GetAsync in ParseRoomRefreshQuestObject.
			var t = (evt.task as System.Threading.Tasks.Task<ParseObject>);

			if (t.IsFaulted) 
			{
				Fsm.Event(failure);
				return;
			}

			// Later actions that read GetQuestObject, such as the save, work on this fresh copy.
			main.SetQuestObject(t.Result);

			Fsm.Event(successful);
			
		}
	}
}
