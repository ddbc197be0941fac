/*
 * Saves the current quest object to Parse and queues the save task as a ROOM_SAVE_QUEST_OBJECT
 * event for VerifyRoomSaveQuestObject to check.
 */
using UnityEngine;
using Parse;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class ParseRoomSaveQuestObject : FsmStateAction
	{
	
		public FsmEvent successful;
		public FsmEvent failure;
		
		public ParseRoomSaveQuestObject()
		{
			
		}
		
		
		public override void OnEnter() 
		{
			QuestManager main = QuestManagerCache.GetMain();
			ParseObject po = main.GetQuestObject();
			
			// Without a quest object, failure fires and nothing is saved.
			if (po == null) {
				Fsm.Event(failure);
				return;
			}
			
			Debug.Log("Saving current quest object...");
			po.SaveAsync()
				.ContinueWith(t => {
				
				main.QueueEvent(new ParseDoneEvent(EVENT_ID.ROOM_SAVE_QUEST_OBJECT, t));
				
			});
			// successful only means the save was started, not that it finished.
			Fsm.Event(successful);
		}

	}
}
