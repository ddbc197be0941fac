/*
 * Signs up a new user with QuestManager's default username and password, and queues the sign-up
 * task as a SIGN_UP event.
 */
using Parse;
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class StartSignup : FsmStateAction
    {
        public override void OnEnter()
        {
            QuestManager main = QuestManagerCache.GetMain();
            string username = main.DEFAULT_LOGIN_USERNAME;
            string password = main.DEFAULT_LOGIN_PASSWORD;

            ParseUser user = new ParseUser
            {
                Username = username,
                Password = password
            };

            Debug.Log("Signing up...");
            // The catch sees only exceptions thrown while starting the call. A failed sign-up
            // instead shows up as a faulted task inside the queued event.
            try
            {
                user.SignUpAsync().ContinueWith(t =>
                {
                    main.QueueEvent(new ParseDoneEvent(EVENT_ID.SIGN_UP, t));
                });
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
    }
}
