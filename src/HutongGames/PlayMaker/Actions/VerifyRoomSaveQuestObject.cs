/*
 * Accepts the queued event only when it comes from the quest save and the task did not fault, then
 * fires successful; otherwise it fires failure.
 */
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
			QuestManager main = QuestManagerCache.GetMain();
			ParseDoneEvent evt = main.evt;

			if (evt.eventID != EVENT_ID.ROOM_SAVE_QUEST_OBJECT) 
			{
				Fsm.Event(failure);
				return;
			}

			// The cast matches the plain Task returned by SaveAsync in ParseRoomSaveQuestObject.
			var t = (evt.task as System.Threading.Tasks.Task);
			
			if (t.IsFaulted) 
			{
				Fsm.Event(failure);
				return;
			}

			Fsm.Event(successful);
			
		}
	}
}
