/*
 * Adds the current Parse user's ObjectId to the quest object's playersWhoTookReward list and saves
 * the object. The finished save task is queued on QuestManager as an event for
 * VerifyAddCurrentPlayerToRewardTakenList to check. No FSM event is fired here.
 */
using UnityEngine;
using Parse;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	public class ParseAddCurrentPlayerToRewardTakenList : FsmStateAction
	{
		public ParseAddCurrentPlayerToRewardTakenList()
		{
			
		}
		
		
		public override void OnEnter() {

			Debug.Log("Adding player to reward taken list...");

			QuestManager main = QuestManagerCache.GetMain();

			ParseObject quest = main.GetQuestObject();
			// AddRangeUniqueToList skips an id that is already in the list, so a repeat claim adds
			// no duplicate.
			quest.AddRangeUniqueToList("playersWhoTookReward",new[]{ParseUser.CurrentUser.ObjectId});
			quest.SaveAsync().ContinueWith(t => {
				
				main.QueueEvent(new ParseDoneEvent(EVENT_ID.ADD_CURRENT_PLAYER_TO_REWARD_TAKEN_LIST, t));
				
			});
		}

	}
}
