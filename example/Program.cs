/*
 * Plays one full round trip on the Parse server. A settings row and a room held by Rex with 37
 * kills are stored, the lobby joins that room, and DoGoAndKillZombies leaves it. FinishGame then
 * reports the kills, and a fresh lobby is built to show them. Between steps, Host.Frame and
 * Host.RunUntil advance frames until a condition below holds.
 */
using System;
using Parse;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the host's part: the server's data, the lobby scene, then frames. The player joins a room,
/// goes to kill zombies, and the lobby brings the kills back to the room.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // Kills come from the first argument, or 5 when none is given.
        int kills = args.Length > 0 ? int.Parse(args[0]) : 5;

        string settingsId = Lobby.SaveServerSettings("rev.0", 100);
        ParseObject room = Lobby.SaveOpenRoom("Rex", 37);
        PlayerPrefs.SetString("MP_NICKNAME", "Ace");

        Lobby lobby = Lobby.Build(settingsId);
        Host.Frame();
        lobby.main.popupDisclaimer.Close();
        lobby.main.DoStart();
        // If the room never shows, the run ends with exit code 1.
        if (!Host.RunUntil(() => InRoom(lobby), 10))
        {
            Console.WriteLine("Could not join the room.");
            return 1;
        }
        Show(lobby, "Joined the room");

        lobby.main.DoGoAndKillZombies();
        Console.WriteLine("Loading scene: " + Application.loadedLevelName);
        Host.UnloadScene();

        FinishGame finish = new GameObject("FinishGame").AddComponent<FinishGame>();
        finish.txtZombieKilled = finish.gameObject.AddComponent<InputField>();
        finish.txtZombieKilled.text = kills.ToString();
        finish.Go();
        Host.UnloadScene();

        // The second lobby, built after FinishGame, has to pick the kills up by itself.
        lobby = Lobby.Build(settingsId);
        // before is read from the local room object, still 963 as SaveOpenRoom saved it; with 5
        // kills, the wait ends once the stored room shows 958.
        int before = room.Get<int>("zombiesLeft");
        Host.RunUntil(() => InRoom(lobby) && Stored(room).Get<int>("zombiesLeft") == before - kills && lobby.main.coreFSM.ActiveStateName == "IDLE", 10);
        Host.Frame();
        Host.RunUntil(() => Settled(lobby), 10);
        Host.Run(1f);
        Show(lobby, "Back from the game with " + kills + " kills");
        Console.WriteLine("Stored room zombiesLeft: " + Stored(room).Get<int>("zombiesLeft"));
        return 0;
    }

    static bool InRoom(Lobby lobby)
    {
        return lobby.main.pnlRoom.gameObject.activeSelf && lobby.main.coreFSM.ActiveStateName == "IDLE";
    }

    /// <summary>No refresh in flight: what the room shows stays until the clock moves it.</summary>
    static bool Settled(Lobby lobby)
    {
        QuestManager m = lobby.main;
        return InRoom(lobby) && m.refreshFSM.ActiveStateName == "IDLE" && m.refreshRoomUserFSM.ActiveStateName == "IDLE";
    }

    /// <summary>
    /// Each call runs a new query, so the value is the server's current one, not the local
    /// object's.
    /// </summary>
    static ParseObject Stored(ParseObject room)
    {
        return ParseObject.GetQuery("Quest1Instance").GetAsync(room.ObjectId).Result;
    }

    static void Show(Lobby lobby, string title)
    {
        QuestManager m = lobby.main;
        Console.WriteLine();
        Console.WriteLine("== " + title);
        Console.WriteLine("Progress: " + m.txtProgress.text);
        Console.WriteLine("Time left: " + m.txtTimeLimit.text);
        Console.WriteLine("Leaderboard:");
        foreach (PlayerListItem item in m.playerListManager.items)
        {
            // Rows without a name are skipped.
            if (item.txtName.text != string.Empty)
            {
                Console.WriteLine("  " + item.txtRank.text + "  " + item.txtName.text + "  " + item.txtStat.text + " kills  " + item.txtContributes.text);
            }
        }
        Console.WriteLine("Rank: " + m.txtRank.text + "  Kills: " + m.txtKill.text + "  Contribution: " + m.txtContribution.text + "  Current reward: " + m.txtCurrentReward.text);
        Console.WriteLine("Messages:");
        foreach (Transform message in m.messageListManager.transform)
        {
            string text = message.GetComponent<Text>().text;
            if (text != string.Empty)
            {
                Console.WriteLine("  " + text.Trim().Replace("\n", " | "));
            }
        }
        Console.WriteLine();
    }
}
