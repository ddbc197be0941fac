/*
 * Drives the multiplayer lobby against Parse for storage and PubNub for room messages, covering
 * device login, joining or creating quest rooms, kill reporting, ranking, rewards, panels and
 * channel switching. StartLobby returns the lobby's main controller, and the tests use it through
 * the main and lobby fields. Tests trigger an action and then poll with Await until the state
 * machines (coreFSM, loginFSM, refreshFSM, rewardFSM, disconnectFSM) and the stored objects reach
 * the expected state. Stored looks up a saved object by class and id, and Field reads private
 * state of main such as the online maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using PubNubMessaging.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests : TestBase
{
    /// <summary>
    /// The device id serves as the username, and in SignUp(Device) also as the password.
    /// </summary>
    static string Device { get { return SystemInfo.deviceUniqueIdentifier; } }
    /// <summary>
    /// The login result is read from coreFSM's isLogined variable and not from ParseUser.
    /// </summary>
    bool Logined() { return main.coreFSM.FsmVariables.GetFsmBool("isLogined").Value; }

    /// <summary>
    /// Registers an account and logs out again, so the lobby starts with no current user but a
    /// taken username.
    /// </summary>
    static ParseUser SignUp(string password)
    {
        ParseUser user = new ParseUser { Username = Device, Password = password };
        user.SignUpAsync().Wait();
        ParseUser.LogOutAsync().Wait();
        return user;
    }

    [Fact]
    public void NewDeviceSignsUpAndLogsIn()
    {
        StartLobby().DoLogin();
        Await(Logined);
        Assert.Equal(Device, ParseUser.CurrentUser.Username);
        Assert.Equal("IDLE", main.loginFSM.ActiveStateName);
    }

    /// <summary>
    /// The account already exists with the device id as its password, so sign-up fails and the
    /// lobby logs into that same account, as the matching ObjectId shows.
    /// </summary>
    [Fact]
    public void KnownDeviceLogsInAfterItsSignUpFails()
    {
        ParseUser known = SignUp(Device);
        StartLobby().DoLogin();
        Await(Logined);
        Assert.Equal(known.ObjectId, ParseUser.CurrentUser.ObjectId);
    }

    /// <summary>
    /// The stored password differs from the device id, so both sign-up and login fail, and no user
    /// stays logged in.
    /// </summary>
    [Fact]
    public void WrongPasswordFailsTheLogin()
    {
        SignUp("another password");
        StartLobby().DoStart();
        Await(main.IsPopupOpen);
        Assert.Equal(QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.UNABLE_TO_LOGIN), main.popup.text.text);
        Assert.False(Logined());
        Assert.Null(ParseUser.CurrentUser);
    }

    /// <summary>
    /// "rev.9" does not match the server setting, so the version popup appears. No level loads
    /// until the popup is closed, and then MainMenu loads on the next frame.
    /// </summary>
    [Fact]
    public void WrongServerVersionShowsItsPopupThenGoesToTheMainMenu()
    {
        StartLobby("rev.9").DoStart();
        Await(() => main.popupWrongVersion.gameObject.activeSelf);
        Assert.Equal(QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.WRONG_VERSION), main.popupWrongVersion.text.text);
        Host.Frame();
        Assert.Null(Application.loadedLevelName);
        main.popupWrongVersion.Close();
        Host.Frame();
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.False(Logined());
    }

    /// <summary>
    /// With DEV_USE_NEW_ID_EACH_TIME the login name becomes a fresh GUID. Adding
    /// DEV_NICKNAME_IS_USERNAME replaces it with the nickname text "Ace".
    /// </summary>
    [Fact]
    public void NewIdEachTimeIsKeptWhenTheNicknameIsNotTheName()
    {
        StartLobby();
        lobby.consts.DEV_USE_NEW_ID_EACH_TIME = true;
        main.DoLogin();
        Assert.True(Guid.TryParse(main.DEFAULT_LOGIN_USERNAME, out Guid id));
        lobby.consts.DEV_NICKNAME_IS_USERNAME = true;
        main.txtNickname.text = "Ace";
        main.DoLogin();
        Assert.Equal("Ace", main.DEFAULT_LOGIN_USERNAME);
    }
}

public class RoomTests : TestBase
{
    ParseObject room;

    /// <summary>
    /// Saves an open room owned by "Rex" with otherKills kills out of 1000, sets the local nickname
    /// to "Ace", and returns once the lobby is in that room. With the default of 37, the room
    /// starts with 963 zombies left.
    /// </summary>
    void Join(int otherKills = 37)
    {
        room = Lobby.SaveOpenRoom("Rex", otherKills);
        PlayerPrefs.SetString("MP_NICKNAME", "Ace");
        StartLobby().DoStart();
        Await(InRoom);
    }

    int StoredZombiesLeft() { return Stored("Quest1Instance", room.ObjectId).Get<int>("zombiesLeft"); }
    string Me { get { return ParseUser.CurrentUser.ObjectId; } }

    [Fact]
    public void JoinsTheOpenRoomOfAnotherPlayer()
    {
        // Rex is first in playersJoinedPO, so the joining user is at index 1. The user's pointer,
        // the nickname and the PubNub channel all point at the room.
        Join();
        Assert.Equal(room.ObjectId, main.GetQuestObject().ObjectId);
        ParseObject stored = Stored("Quest1Instance", room.ObjectId);
        Assert.Equal(Me, stored.Get<IList<ParseUser>>("playersJoinedPO")[1].ObjectId);
        ParseObject user = Stored("_User", Me);
        Assert.Equal(room.ObjectId, user.Get<ParseObject>("scenario1CurrentActiveInstance").ObjectId);
        Assert.Equal("Ace", user.Get<string>("nickname"));
        Assert.Equal(room.ObjectId, lobby.pubnub.Channal);
        Assert.NotEqual("STOPPED", main.refreshFSM.ActiveStateName);
        Assert.False(main.pnlSelectQuest.gameObject.activeSelf);
        Assert.False(main.loading.gameObject.activeSelf);
    }

    [Fact]
    public void FullRoomIsSkipped()
    {
        // Rex's room allows one player and is already full, so the lobby moves on to Zed's room.
        Lobby.SaveOpenRoom("Rex", 37, maxPlayer: 1);
        ParseObject open = Lobby.SaveOpenRoom("Zed", 10);
        StartLobby().DoStart();
        Await(InRoom);
        Assert.Equal(open.ObjectId, main.GetQuestObject().ObjectId);
    }

    /// <summary>
    /// With no open room, the lobby creates a Quest1Instance that holds only this user and saves a
    /// pointer to it on the user.
    /// </summary>
    [Fact]
    public void WithNoOpenRoomANewQuestIsMadeAndTheUserAddedToIt()
    {
        StartLobby().DoStart();
        Await(main.IsPopupOpen);
        ParseObject quest = ParseObject.GetQuery("Quest1Instance").FindAsync().Result.Single();
        Assert.Equal(new[] { Me }, quest.Get<IList<string>>("players"));
        Assert.Equal(Me, quest.Get<IList<ParseUser>>("playersPO").Single().ObjectId);
        Assert.True(quest.ContainsKey("JustToForceSave"));
        Assert.Equal(quest.ObjectId, Stored("_User", Me).Get<ParseObject>("scenario1CurrentActiveInstance").ObjectId);
        // The server fills in maxPlayer and playersJoinedPO; without them VerifyReallyInRoom says no.
        Assert.Equal(QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.UNABLE_TO_JOIN_QUEST), main.popup.text.text);
    }

    /// <summary>
    /// The user is added to the second room's joined list before the join, so the lobby accepts it
    /// as "in room". Progress "10/1000" is Zed's 10 kills, and an id that matches no room falls
    /// back to the first open room saved.
    /// </summary>
    [Fact]
    public void JoinQuestTakesThatQuestAndABogusIdFallsBackToAnOpenRoom()
    {
        ParseObject first = Lobby.SaveOpenRoom("Rex", 37);
        ParseObject second = Lobby.SaveOpenRoom("Zed", 10);
        StartLobby().DoLogin();
        Await(() => ParseUser.CurrentUser != null && main.loginFSM.ActiveStateName == "IDLE");
        ParseObject joined = Stored("Quest1Instance", second.ObjectId);
        joined.AddToList("playersJoinedPO", ParseUser.CurrentUser);
        joined.SaveAsync().Wait();
        JoinQuest button = Make<JoinQuest>();
        button.txtUri = button.gameObject.AddComponent<Text>();
        button.gameObject.SetActive(true);

        button.txtUri.text = second.ObjectId;
        button.DoJoinQuest();
        Await(() => lobby.pubnub.Channal == second.ObjectId && InRoom());
        Assert.EndsWith("10/1000", main.txtProgress.text);
        Assert.False(main.pnlSelectQuest.gameObject.activeSelf);

        button.txtUri.text = "bogusid000";
        button.DoJoinQuest();
        Await(() => lobby.pubnub.Channal == first.ObjectId);
    }

    /// <summary>
    /// The account carries the nickname "Ace" and MP_NICKNAME is not set, so joining with an empty
    /// nickname field keeps the stored name.
    /// </summary>
    [Fact]
    public void StoredNicknameIsKeptWhenTheFieldIsEmpty()
    {
        string device = SystemInfo.deviceUniqueIdentifier;
        ParseUser known = new ParseUser { Username = device, Password = device };
        known["nickname"] = "Ace";
        known.SignUpAsync().Wait();
        ParseUser.LogOutAsync().Wait();
        room = Lobby.SaveOpenRoom("Rex", 37);
        StartLobby().DoStart();
        Await(InRoom);
        Assert.Equal("Ace", Stored("_User", known.ObjectId).Get<string>("nickname"));
    }

    /// <summary>
    /// Rex's 37 kills rank him first, so the local player shows ★2 and the rank-2 outline is
    /// yellow. After 50 kills, 1000 − 37 − 50 = 913 zombies are left. Ace's share is 50 / 87 =
    /// 57.5% and Rex's is 37 / 87 = 42.5%. The local player's row is wrapped in cyan, and the
    /// outlines swap to rank 1.
    /// </summary>
    [Fact]
    public void RoomScreenRanksPlayersByKillsAndReplaysGrowingScores()
    {
        Join();
        Text[] rows = main.playerListManager.items.Select(i => i.txtName).ToArray();
        Assert.Equal("Rex", rows[0].text);
        Assert.Equal("★2", main.txtRank.text);
        Assert.Equal(Color.yellow, main.rank2Outline.effectColor);
        Assert.Equal("1000", main.txtRank1Reward.text);
        Assert.StartsWith("01:19:", main.txtTimeLimit.text);
        // Settle lets pending work finish first, so the later slider drop comes from the countdown
        // and not from a refresh.
        Settle();
        float timeLeft = main.sliderTimeLimit.value;
        Host.Run(2f);
        Assert.True(main.sliderTimeLimit.value < timeLeft);

        main.DoKillZombies(50);
        Assert.Contains("Ace", ChildTexts(main.messageListManager.transform)[0].text);
        Await(() => StoredZombiesLeft() == 913 && main.coreFSM.ActiveStateName == "IDLE" && main.txtRank.text == "★1");
        Assert.Equal("<color=cyan>Ace</color>", rows[0].text);
        Assert.Equal("<color=cyan>57.5%</color>", main.playerListManager.items[0].txtContributes.text);
        Assert.Equal("Rex", rows[1].text);
        Assert.Equal("42.5%", main.playerListManager.items[1].txtContributes.text);
        Assert.Equal("500", main.txtCurrentReward.text);
        Assert.Equal(Color.yellow, main.rank1Outline.effectColor);
        Assert.Equal(Color.black, main.rank2Outline.effectColor);
        Assert.Contains("87/1000", main.txtProgress.text);

        // The kill counter animates from the old total of 50 to 60 and reads 55 midway. The store
        // then drops to 913 − 10 = 903, and the last log entry names this user.
        main.DoKillZombies(10);
        Assert.Equal(50, main.txtKillScoreCountOnEnableComponent.variableStart);
        Assert.Equal(60, main.txtKillScoreCountOnEnableComponent.variableEnd);
        Host.Run(0.5f);
        Assert.Equal("55", main.txtKill.text);
        Await(() => StoredZombiesLeft() == 903 && main.coreFSM.ActiveStateName == "IDLE" && main.txtKill.text == "60");
        ParseObject kill = Stored("Quest1Instance", room.ObjectId).Get<IList<ParseObject>>("messageLogPO").Last();
        Assert.Equal(Me, Stored("RoomMessage", kill.ObjectId).Get<string>("userID"));
    }

    /// <summary>
    /// One entry was last seen 600 s ago and the other 30 s ago, which fall on opposite sides of a
    /// 120 s online window. Nicknames come from the same records.
    /// </summary>
    [Fact]
    public void RoomUsersAreOnlineWhenSeenWithinTwoMinutes()
    {
        room = Lobby.SaveOpenRoom("Rex", 37);
        foreach (var (player, ago) in new[] { ("rex", 600), ("zed", 30) })
        {
            ParseObject seen = new ParseObject("RoomPlayerLastSeen");
            seen["roomInstanceID"] = room.ObjectId;
            seen["playerID"] = player;
            seen["nickname"] = player.ToUpper();
            seen["lastSeen"] = DateTime.UtcNow.AddSeconds(-ago);
            seen.SaveAsync().Wait();
        }
        StartLobby().DoStart();
        Await(InRoom);
        var online = Field<Dictionary<string, bool>>(main, "userIDToIsOnline");
        Assert.False(online["rex"]);
        Assert.True(online["zed"]);
        Assert.Equal("ZED", Field<Dictionary<string, string>>(main, "userIDToNickname")["zed"]);
    }

    /// <summary>
    /// The settings id is taken before the lobby is torn down, so the rebuilt lobby uses the same
    /// server settings. The 5 kills from the game scene are saved on return (963 − 5 = 958),
    /// MP_FINISH_QUEST is cleared, and the log gains a second message.
    /// </summary>
    [Fact]
    public void KillsBroughtBackFromAGameAreSavedToTheRoom()
    {
        Join();
        string settings = lobby.consts.SERVER_SETTING_ID;
        main.DoGoAndKillZombies();
        Assert.Equal("Loading", Application.loadedLevelName);
        Assert.Equal("SceneLevel_DefenceTwoPointWithLight", PlayerPrefs.GetString("levelNeedToLoad"));
        Host.UnloadScene();

        FinishGame finish = Make<FinishGame>();
        finish.txtZombieKilled = finish.gameObject.AddComponent<InputField>();
        finish.txtZombieKilled.text = "5";
        finish.Go();
        Host.UnloadScene();

        main = (lobby = Lobby.Build(settings)).main;
        Await(() => StoredZombiesLeft() == 958 && InRoom());
        Assert.Contains("killed zombies: 5", ChildTexts(main.messageListManager.transform)[0].text);
        Assert.False(PlayerPrefs.HasKey("MP_FINISH_QUEST"));
        Assert.Equal(2, Stored("Quest1Instance", room.ObjectId).Get<IList<object>>("messageLogPO").Count);
    }

    /// <summary>
    /// Another client lowers zombiesLeft by 3, from 963 to 960, and a REFRESH message reloads the
    /// room, so progress reads 37 + 3 = 40. An ONLINE message records the sender's last-seen time.
    /// A message without the "message" key records nothing and requests no refresh.
    /// </summary>
    [Fact]
    public void PubnubMessagesFromOtherPlayersRefreshTheRoom()
    {
        Join();
        ParseObject other = Stored("Quest1Instance", room.ObjectId);
        other.Increment("zombiesLeft", -3);
        other.SaveAsync().Wait();
        Publish(room.ObjectId, "REFRESH");
        Await(() => main.txtProgress.text.EndsWith("40/1000"));

        var lastSeen = Field<Dictionary<string, DateTime>>(main, "userIDToLastSeen");
        new Pubnub("p", "s").Publish<IDictionary<string, object>>(room.ObjectId,
            new Dictionary<string, object> { { "message", "ONLINE" }, { "username", "rex" } }, r => { }, e => { });
        Assert.True(lastSeen.ContainsKey("rex"));

        Settle();
        new Pubnub("p", "s").Publish<IDictionary<string, object>>(room.ObjectId,
            new Dictionary<string, object> { { "username", "zed" } }, r => { }, e => { });
        Assert.False(lastSeen.ContainsKey("zed"));
        Assert.False(Field<bool>(main, "needRefreshRoom"));
    }

    [Fact]
    public void BlockOldRefreshDropsAFetchInFlight()
    {
        Join();
        Settle();
        main.refreshFSM.SendEvent("RefreshRoom");
        Assert.Equal("Fetching", main.refreshFSM.ActiveStateName);
        main.BlockOldRefreshFromOtherClientOnce();
        Assert.Equal("IDLE", main.refreshFSM.ActiveStateName);
    }

    [Fact]
    public void CutNetworkDisconnectsAndResetsTheBackend()
    {
        Join();
        PubnubNetwork.Cut();
        Host.Frame();
        Assert.Equal("Disconnected", main.disconnectFSM.ActiveStateName);
        Assert.True(main.popupDC.gameObject.activeSelf);
        Assert.Equal(QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.DISCONNECT), main.popupDC.text.text);
        Assert.Equal("STOPPED", main.refreshFSM.ActiveStateName);
    }

    [Fact]
    public void LeavingTheRoomShowsQuestSelectAndStopsTheBackend()
    {
        Join();
        main.DoLeaveRoom();
        Assert.False(main.pnlRoom.gameObject.activeSelf);
        Assert.True(main.pnlSelectQuest.gameObject.activeSelf);
        Assert.Equal("STOPPED", main.refreshFSM.ActiveStateName);
        Assert.Equal(0, main.messageListManager.GetComponent<RectTransform>().sizeDelta.y);
        Publish(room.ObjectId, "REFRESH");
        Assert.False(Field<bool>(main, "needRefreshRoom"));
    }

    /// <summary>
    /// A win pays the 500 kill reward plus the 1000 rank-1 reward, so 1500 is stored as
    /// MP_REWARD_AMOUNT and the action buttons are locked while the popup is open.
    /// </summary>
    [Fact]
    public void WonQuestPaysKillAndRankRewardsOnce()
    {
        Join();
        Assert.True(PlayingDataManager.Instance.gameObject.activeInHierarchy);
        main.DoKillZombies(50);
        Await(() => StoredZombiesLeft() == 913 && main.coreFSM.ActiveStateName == "IDLE" && main.txtRank.text == "★1");
        Settle();
        main.GetQuestObject()["win"] = true;
        main.RefreshRoomWinLoseGUI();
        Assert.True(main.popupReward.gameObject.activeSelf);
        Assert.Contains("500 + 1000", main.popupReward.text.text);
        Assert.Equal(1500, PlayerPrefs.GetInt("MP_REWARD_AMOUNT"));
        Assert.All(main.btnActions, b => Assert.False(b.interactable));

        // Taking the reward banks 1500 coins and lists the user in playersWhoTookReward. A second
        // attempt is refused and the balance stays at 1500.
        main.DoBtnTakeReward();
        Await(() => PlayerPrefs.GetInt("coins") == 1500 && main.rewardFSM.ActiveStateName == "IDLE" && main.coreFSM.ActiveStateName == "IDLE");
        Assert.Equal("+ $1500", main.popup.text.text);
        Assert.Contains(Me, Stored("Quest1Instance", room.ObjectId).Get<IList<string>>("playersWhoTookReward"));

        main.DoTakeReward();
        Assert.Equal(QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.UNABLE_TO_TAKE_REWARD), main.popup.text.text);
        Host.Run(0.2f);
        Assert.Equal(1500, PlayerPrefs.GetInt("coins"));
        // After the popup is closed, a refresh of a quest whose reward is taken does not reopen
        // it.
        main.popupReward.Close();
        main.RefreshRoomWinLoseGUI();
        Assert.False(main.popupReward.gameObject.activeSelf);
    }

    [Fact]
    public void LostQuestPaysTheConsolationReward()
    {
        Join();
        main.GetQuestObject()["lose"] = true;
        main.RefreshRoomWinLoseGUI();
        Assert.True(main.popupReward.gameObject.activeSelf);
        Assert.Equal(200, PlayerPrefs.GetInt("MP_REWARD_AMOUNT"));
    }
}

public class LobbyPanelTests : TestBase
{
    /// <summary>
    /// An empty submission stores nothing and leaves no popup open. A non-empty one is saved as a
    /// Feedback object, confirmed with a popup, and the input is cleared.
    /// </summary>
    [Fact]
    public void FeedbackIsStoredUnlessEmpty()
    {
        StartLobby().DoOpenFeedbackPanel();
        main.popupFeedback.Submit();
        Host.Frame();
        Assert.False(main.IsPopupOpen());
        main.DoOpenFeedbackPanel();
        main.popupFeedback.input.text = "More zombies";
        main.popupFeedback.Submit();
        Host.Frame();
        ParseObject feedback = ParseObject.GetQuery("Feedback").FindAsync().Result.Single();
        Assert.Equal("More zombies", feedback.Get<string>("feedback"));
        Assert.Equal(QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.FEEDBACK_SUBMITTED), main.popup.text.text);
        Assert.Equal(string.Empty, main.popupFeedback.input.text);
    }

    [Fact]
    public void DisclaimerShowsOnFirstStartOnly()
    {
        StartLobby();
        Assert.True(main.popupDisclaimer.gameObject.activeSelf);
        main.popupDisclaimer.Close();
        Host.Frame();
        Assert.Equal(1, PlayerPrefs.GetInt("MP_ACCEPTED_ALPHA_DISCLAIMER"));
        Host.UnloadScene();
        StartLobby();
        Assert.False(main.popupDisclaimer.gameObject.activeSelf);
    }

    [Fact]
    public void LocalNicknameIsAskedSavedAndCleared()
    {
        StartLobby().DoLocalNickname();
        Assert.True(main.pnlEnterProfileName.gameObject.activeSelf);
        Assert.StartsWith("Player", main.pnlEnterProfileName.input.text);
        main.pnlEnterProfileName.input.text = "Ace";
        main.pnlEnterProfileName.Submit();
        Host.Frame();
        Assert.Equal("Ace", PlayerPrefs.GetString("MP_NICKNAME"));
        Assert.Equal("Ace", main.txtNickname.text);
        Assert.Equal("IDLE", main.localNicknameFSM.ActiveStateName);

        main.txtNickname.text = "Bo";
        main.SaveLocalNicknameIfChangeDirectlyWithoutPrompt();
        Assert.Equal("Bo", PlayerPrefs.GetString("MP_NICKNAME"));
        main.txtNickname.text = string.Empty;
        main.SaveLocalNicknameIfChangeDirectlyWithoutPrompt();
        Assert.False(main.HasLocalNicknameAlready());
    }

    [Fact]
    public void PanelsAndPopupsOpenAndClose()
    {
        StartLobby().DoPopup((int)LOCALISE_MESSAGE_TYPE.DISCONNECT);
        Assert.True(main.IsPopupOpen());
        Assert.Equal("Disconnected from the server.", main.popup.text.text);
        main.ShowLoading();
        Assert.True(main.loading.gameObject.activeSelf);
        main.CloseLoading();
        main.ShowRoom();
        main.CloseQuestSelect();
        Assert.True(main.pnlRoom.gameObject.activeSelf);
        Assert.False(main.pnlSelectQuest.gameObject.activeSelf);
        main.CloseRoom();
        main.ShowQuestSelect();
        Assert.False(main.pnlRoom.gameObject.activeSelf || main.loading.gameObject.activeSelf);
        main.ExitToMainMenu();
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void LocaliserGivesEachTypeItsOwnText()
    {
        var texts = Enum.GetValues(typeof(LOCALISE_MESSAGE_TYPE)).Cast<LOCALISE_MESSAGE_TYPE>().Select(QuestLocaliser.GetLocaliseMessage).ToList();
        Assert.DoesNotContain(null, texts);
        Assert.Equal(texts.Count, texts.Distinct().Count());
        Assert.Equal("UNKNOWN LOCALISED MESSAGE", QuestLocaliser.GetLocaliseMessage((LOCALISE_MESSAGE_TYPE)99));
    }

    [Fact]
    public void SwitchingChannelUnsubscribesTheOldOne()
    {
        PubnubManager manager = Make<PubnubManager>();
        manager.gameObject.SetActive(true);
        var got = new List<object>();
        manager.OnMessage += m => got.Add(m["message"]);
        manager.Channal = "A";
        manager.Channal = "B";
        Publish("A", "REFRESH");
        Assert.Empty(got);
        Publish("B", "REFRESH");
        Assert.Equal(new object[] { "REFRESH" }, got);
    }
}
