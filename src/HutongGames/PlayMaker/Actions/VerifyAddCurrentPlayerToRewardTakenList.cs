/*
 * Checks the event last taken from QuestManager. It fires failure unless the event is the
 * reward-list save and its task did not fault, and fires successful otherwise.
 */
using UnityEngine;
using Parse;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class VerifyAddCurrentPlayerToRewardTakenList : FsmStateAction
	{
	
		public FsmEvent successful;
		public FsmEvent failure;

		public VerifyAddCurrentPlayerToRewardTakenList()
		{
		}
		
		
		public override void OnEnter() 
		{
			QuestManager main = QuestManagerCache.GetMain();
			ParseDoneEvent evt = main.evt;

			if (evt.eventID != EVENT_ID.ADD_CURRENT_PLAYER_TO_REWARD_TAKEN_LIST) 
			{
				Fsm.Event(failure);
				return;
			}


			// The cast matches the plain Task returned by SaveAsync in
			// ParseAddCurrentPlayerToRewardTakenList.
			var t = (evt.task as System.Threading.Tasks.Task);
			
			// Only a faulted task counts as failure here.
			if (t.IsFaulted) 
			{
				Fsm.Event(failure);
				return;
			}

			Fsm.Event(successful);
			
		}
	}
}
