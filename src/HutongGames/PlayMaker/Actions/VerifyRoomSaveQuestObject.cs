using UnityEngine;
using Parse;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class VerifyRoomSaveQuestObject : FsmStateAction
	{
	
		public FsmEvent successful;
		public FsmEvent failure;

		public VerifyRoomSaveQuestObject()
		{
		}
		
		
		public override void OnEnter() 
		{
			QuestManager gr = QuestManagerCache.GetMain();
			ParseDoneEvent pde = gr.evt;

			// Fails when the queued event is from any other request.
			if (pde.eventID != EVENT_ID.ROOM_SAVE_QUEST_OBJECT) 
			{
				Fsm.Event(failure);
				return;
			}

			// A save returns a plain Task, so only a fault can be checked here.
			var t = (pde.task as System.Threading.Tasks.Task);
			
			if (t.IsFaulted) 
			{
				Fsm.Event(failure);
				return;
			}
			
			ParseObject game = gr.GetQuestObject();
			Fsm.Event(successful);
			
		}
	}
}
