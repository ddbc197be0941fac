/*
 * Logs in with the default credentials held on QuestManager and queues the login task as a LOGIN
 * event for VerifyLogin to judge.
 */
using Parse;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class StartLogin : FsmStateAction
    {
        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            string username = main.DEFAULT_LOGIN_USERNAME;
            string password = main.DEFAULT_LOGIN_PASSWORD;

            Debug.Log("Logging in...");

            ParseUser.LogInAsync(username, password).ContinueWith(t =>
            {
                main.QueueEvent(new ParseDoneEvent(EVENT_ID.LOGIN, t));
            });
        }
    }
}
