/*
 * A PlayMaker action that confirms the current user really is in the cached quest room's
 * playersJoinedPO list and fires successful if so. It fires failure when the user is missing or
 * the room lacks playersJoinedPO or maxPlayer.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Parse;

namespace HutongGames.PlayMaker.Actions
{
    public class VerifyReallyInRoom : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        /// <summary>
        /// Called when the state becomes active. Use it for initialization.
        /// </summary>
        public override void OnEnter()
        {
            var main = QuestManagerCache.GetMain();
            main.TrimQuestObject();
            var quest = main.GetQuestObject();
            if (quest.ContainsKey("playersJoinedPO") == true &&
                quest.ContainsKey("maxPlayer") == true)
            {
                List<ParseUser> players = new List<ParseUser>(quest.Get<IList<ParseUser>>("playersJoinedPO"));
                int maxPlayer = quest.Get<int>("maxPlayer");
                bool isFound = false;
                // The scan stops at the first match. With players A and B and current user B, it
                // checks A and then matches B.
                foreach (var player in players)
                {
                    // Matching is by ObjectId, so a separate ParseUser instance for the same
                    // account still counts as found.
                    if (player.ObjectId == ParseUser.CurrentUser.ObjectId)
                    {
                        isFound = true;
                        break;
                    }
                }
                if (isFound == true)
                {
                    // Abnormal case encounter, really joined, continue...
                    main.Log("Player is Really In Room. Continuing...");
                    Fsm.Event(this.successful);
                    return;
                }
                else
                {
                    // Abnormal case encounter, really not joined, redo the process
                    main.Log("Player is Not in the room, this is probably cause by premature DC.");
                    // Failure means the room record does not list this user, so the FSM treats the
                    // join as never having happened.
                    Fsm.Event(this.failure);
                    return;
                }
            }
            else
            {
                // bad case encounter, really not joined, redo the process
                main.Log("Player is Not in the room, playersJoinedPO or maxPlayer is undefined.");
                Fsm.Event(this.failure);
                return;
            }
        }
    }
}
