/*
 * Decides once per install whether multiplayer is unlocked for this player. On Awake it logs out,
 * then fetches the server settings row and reads an unlock percentage from it. Update compares
 * that mark with a roll stored in PlayerPrefs and disables itself after deciding. If the fetch
 * fails or the column is missing, the mark stays -1, IsUnlocked stays false and Update keeps
 * polling.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Parse;
using System.Threading.Tasks;

public class MultiplayerPreview : MonoBehaviour
{
    private int serverUnlockMark = -1;
    private bool isUnlocked = false;

    public bool IsUnlocked
    {
        get
        {
            return isUnlocked;
        }
    }

    private static MultiplayerPreview instance_;

    public static MultiplayerPreview Instance
    {
        get
        {
            return instance_;
        }
    }

    private void Awake()
    {
        instance_ = this;
        // This uses MultiplayerConst.Get, so MultiplayerConst must have woken first.
        CheckIfMultiplayerIsUnlocked();
    }

    private void CheckIfMultiplayerIsUnlocked()
    {
        Timeout timeout = new Timeout(5);

        Task logout = ParseUser.LogOutAsync();

        var query = ParseObject.GetQuery(MultiplayerConst.Get.SERVER_SETTING_TABLE);

        // The query starts after the logout ends, whether or not the logout faulted. Unwrap turns
        // the nested task into one that finishes with the fetch.
        logout.ContinueWith(l => query.GetAsync(MultiplayerConst.Get.SERVER_SETTING_ID)).Unwrap().ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                Debug.LogError("Unable to get server settings: " + t.Exception.Message);
                done = true;
            }
            else
            {
                ParseObject result = t.Result;
                if (result.ContainsKey(MultiplayerConst.Get.SERVER_OPEN_PLAYER_PERCENTAGE_COL_NAME))
                {
                    serverUnlockMark = result.Get<int>(MultiplayerConst.Get.SERVER_OPEN_PLAYER_PERCENTAGE_COL_NAME);
                    done = true;
                }
                else
                {
                    Debug.Log("Server lock roll not found, assuming fail unlock.");
                    done = true;
                }
            }
        });
    }

    /// <summary>
    /// Set from the fetch continuation and read in Update, which acts only once this is true and a
    /// mark was found.
    /// </summary>
    private bool done = false;

    private void Update()
    {
        if (done == true && serverUnlockMark != -1)
        {
            int playerRoll = 0;

            if (PlayerPrefs.HasKey("MP_UNLOCK_ROLL"))
            {
                playerRoll = PlayerPrefs.GetInt("MP_UNLOCK_ROLL");
            }
            else
            {
                // Range with int bounds excludes the top value, so the roll is 0 to 99. It is
                // saved so that each device rolls only once.
                playerRoll = UnityEngine.Random.Range(0, 100);
                PlayerPrefs.SetInt("MP_UNLOCK_ROLL", playerRoll);
            }


            // For example, a mark of 30 unlocks rolls 0 to 30 and locks rolls 31 to 99. A mark of
            // 0 still unlocks a roll of 0.
            if (playerRoll > serverUnlockMark)
            {
                Debug.Log("Not unlocked: " + playerRoll + " vs " + serverUnlockMark);
            }
            else
            {
                isUnlocked = true;
                Debug.Log("Unlocked: " + playerRoll + " vs " + serverUnlockMark);
            }

            this.enabled = false;
        }
    }
}
