/*
 * A PlayMaker action that looks for the current user's object id in the cached quest's
 * playersWhoTookReward list. Finding it fires successful. A missing list or a missing id fires
 * failure, so failure here means the reward is still unclaimed.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using Parse;

namespace HutongGames.PlayMaker.Actions
{
    public class CheckRewardAlreadyTaken : FsmStateAction
    {
        public FsmEvent successful;
        public FsmEvent failure;

        public override void OnEnter()
        {
            var main = QuestManagerCache.GetMain();
            main.Log("Checking if reward is already taken...");
            var user = ParseUser.CurrentUser;
            // Depends on an earlier state having cached the quest through SetQuestObject.
            var parseObject = main.GetQuestObject();
            if (parseObject.ContainsKey("playersWhoTookReward") == false)
            {
                main.Log("Not taken reward yet");
                Fsm.Event(this.failure);
                return;
            }

            var rewardTakenPlayers = parseObject.Get<IList<string>>("playersWhoTookReward");
            // Matching is by ObjectId string, so the list has to hold user ids rather than user
            // objects.
            if (rewardTakenPlayers.Contains(user.ObjectId) == false)
            {
                main.Log("Not taken reward yet.");
                Fsm.Event(this.failure);
            }
            else
            {
                main.Log("Already taken reward.");
                Fsm.Event(this.successful);
            }
        }
    }
}
