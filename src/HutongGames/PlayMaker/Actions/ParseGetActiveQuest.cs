/*
 * Fetches the quest room that the current user's active-instance key points to, and queues the
 * finished fetch as GET_ACTIVE_QUEST for later states to read.
 */
using HutongGames.PlayMaker;
using Parse;

namespace HutongGames.PlayMaker.Actions
{
    public class ParseGetActiveQuest : FsmStateAction
    {
        public override void OnEnter()
        {
            var main = QuestManagerCache.GetMain();
            main.Log("Retrieving active quest...");
            var user = ParseUser.CurrentUser;
            var keyName = MultiplayerConst.Get.QUEST_1_CURRENT_ACTIVE_INSTANCE;
            // Only the stored pointer's ObjectId is taken here. The full quest object comes from
            // the GetAsync call below.
            var questId = user.Get<ParseObject>(keyName).ObjectId;
            
            var query = QuestQuery.QuestRetrieveQuery();
            query.GetAsync(questId).ContinueWith(t =>
            {
                main.QueueEvent(new ParseDoneEvent(EVENT_ID.GET_ACTIVE_QUEST, t));
            });
        }
    }
}
