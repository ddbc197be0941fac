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
			QuestManager gr = QuestManagerCache.GetMain();
			ParseDoneEvent pde = gr.evt;

			// Fails when the queued event is from any other request.
			if (pde.eventID != EVENT_ID.ROOM_REFRESH_QUEST_OBJECT) 
			{
				Fsm.Event(failure);
				return;
			}

			var t = (pde.task as System.Threading.Tasks.Task<ParseObject>);

			if (t.IsFaulted) 
			{
				Fsm.Event(failure);
				return;
			}

			// Replaces the current quest object with the freshly fetched copy, dropping any
			// unsaved local changes.
			gr.SetQuestObject(t.Result);

			Fsm.Event(successful);
			
		}
	}
}
