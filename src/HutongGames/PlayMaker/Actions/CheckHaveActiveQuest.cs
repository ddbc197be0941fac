/*
 * A PlayMaker action that fires successful when the current Parse user has the active-quest key
 * set, and failure when it does not.
 */
using HutongGames.PlayMaker;
using Parse;

namespace HutongGames.PlayMaker.Actions
{
    public class CheckHaveActiveQuest : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            var main = QuestManagerCache.GetMain();
            main.Log("Checking for active quest...");
            var user = ParseUser.CurrentUser;
            // Only the key's presence is tested here. The stored value is neither read nor checked
            // to see whether it still points at a real quest.
            if (user.ContainsKey(MultiplayerConst.Get.QUEST_1_CURRENT_ACTIVE_INSTANCE) == true)
            {
                main.Log("Have active previously joined quest, looking at it...");
                Fsm.Event(this.successful);
            }
            else
            {
                Fsm.Event(this.failure);
            }
        }
    }
}
