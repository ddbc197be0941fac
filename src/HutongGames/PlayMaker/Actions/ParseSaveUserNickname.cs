/*
 * Sets the current Parse user's nickname and saves it asynchronously, queuing the result as
 * SAVE_USER_NICKNAME. An empty text field keeps the stored nickname, or "Player" when none exists.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using Parse;

namespace HutongGames.PlayMaker.Actions
{
    public class ParseSaveUserNickname : FsmStateAction
    {
        public override void OnEnter()
        {
            var main = QuestManagerCache.GetMain();
            main.Log("Saving nickname to user...");
            try
            {
                var user = ParseUser.CurrentUser;
                var oldNickname = user.ContainsKey("nickname") ? user["nickname"] : "Player";
                user["nickname"] = main.txtNickname.text == string.Empty ? oldNickname : main.txtNickname.text;

                // The continuation runs when the save finishes. An exception thrown before that
                // point is only logged, so no event is queued for it.
                var task = user.SaveAsync().ContinueWith(t =>
                {
                    main.QueueEvent(new ParseDoneEvent(EVENT_ID.SAVE_USER_NICKNAME, t));
                });
            }
            catch (Exception ex)
            {
                main.Log("Exception when saving nick: " + ex.Message);
            }
        }
    }
}
