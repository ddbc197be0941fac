/*
 * These xUnit tests drive game components inside the test host and check where they end up:
 * PlayMaker state actions, the older and newer login paths, the multiplayer unlock roll and the UI
 * panel stackers. ActionTests puts an action in a one-state machine whose events lead to named
 * empty states, so the active state name after one frame shows which event the action raised.
 * Server outcomes are injected by assigning main.evt before each run. AccountTests first stores
 * server settings and points a MultiplayerConst at them, then loads the component under test. It
 * then checks Parse users, PlayerPrefs keys or the children placed under a canvas tagged UICanvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ActionTests : TestBase
{
    /// <summary>
    /// Run maps FINISHED to Done, and maps failure, successful and invalidQuestId to states of the
    /// same name; success also leads to successful. After one Host.Frame, a test reads
    /// ActiveStateName to learn which of these events the actions raised.
    /// </summary>
    static PlayMakerFSM Run(params FsmStateAction[] actions)
    {
        PlayMakerFSM fsm = Make<PlayMakerFSM>();
        fsm.Fsm.State("Enter", actions).On("FINISHED", "Done").On("failure", "failure").On("successful", "successful")
            .On("success", "successful").On("invalidQuestId", "invalidQuestId");
        // The targets are added as empty states so that each transition declared above has a state
        // to land in.
        foreach (string s in new[] { "Done", "failure", "successful", "invalidQuestId" }) fsm.Fsm.State(s);
        fsm.gameObject.SetActive(true);
        Host.Frame();
        return fsm;
    }

    /// <summary>Each FsmEvent field of the action raises an event of the field's name.</summary>
    static T Named<T>(T action) where T : FsmStateAction
    {
        // Only public fields whose type is exactly FsmEvent are set, each to an event named after
        // the field; a field called failure then raises "failure", which Run routes to the failure
        // state. T is the static type of the argument, which is why callers cast to dynamic so
        // that each action's own class is scanned rather than FsmStateAction.
        foreach (FieldInfo f in typeof(T).GetFields().Where(f => f.FieldType == typeof(FsmEvent))) f.SetValue(action, new FsmEvent(f.Name));
        return action;
    }

    [Fact]
    public void AnimatorInterruptMatchTargetInterruptsItsOwnerAndFinishes()
    {
        AnimatorInterruptMatchTarget action = new AnimatorInterruptMatchTarget();
        // Reset fills in the action's defaults before it is placed in a state. The test then
        // expects exactly one InterruptMatchTarget call, with true, and the FINISHED move to Done
        // within a single frame.
        action.Reset();
        PlayMakerFSM fsm = Make<PlayMakerFSM>();
        Animator animator = fsm.gameObject.AddComponent<Animator>();
        fsm.Fsm.State("Match", action).On("FINISHED", "Done");
        fsm.Fsm.State("Done");
        fsm.gameObject.SetActive(true);
        Host.Frame();
        Assert.Equal(new[] { true }, animator.interruptMatchTargetCalls);
        Assert.Equal("Done", fsm.ActiveStateName);
    }

    [Fact]
    public void QuestManagerCacheHandsOnlyAQuestManagerOn()
    {
        StartLobby();
        Assert.Same(main, QuestManagerCache.GetMain());
        // mainObject holds main.popup rather than main itself; the action still finishes, and
        // afterwards GetMain returns null.
        Assert.Equal("Done", Run(new QuestManagerCache { mainObject = new FsmObject { Value = main.popup } }).ActiveStateName);
        Assert.Null(QuestManagerCache.GetMain());
    }

    [Fact]
    public void VerifyStepsFailOnAnotherStepsEventOrAFaultedTask()
    {
        StartLobby();
        new ParseUser { Username = "me", Password = "me" }.SignUpAsync().Wait();
        main.SetQuestObject(new ParseObject("Quest1Instance"));
        Exception down = new ParseException(ParseException.ErrorCode.OtherCause, "down");
        // Each row pairs an action with the event id it reacts to and a faulted task of that
        // event's result type. VerifyGetActiveQuest appears twice so that both a timeout and a
        // Parse error are covered.
        var cases = new (FsmStateAction action, EVENT_ID id, Task faulted)[]
        {
            (new VerifySaveUserNickname(), EVENT_ID.SAVE_USER_NICKNAME, Task.FromException(down)),
            (new VerifyGetActiveQuest(), EVENT_ID.GET_ACTIVE_QUEST, Task.FromException<ParseObject>(new TimeoutException())),
            (new VerifyGetActiveQuest(), EVENT_ID.GET_ACTIVE_QUEST, Task.FromException<ParseObject>(down)),
            (new CacheActiveQuest(), EVENT_ID.GET_ACTIVE_QUEST, Task.FromException<ParseObject>(down)),
            (new TryJoinOtherPlayerRoom(), EVENT_ID.FIND_AVAILABLE_ROOM, Task.FromException<IEnumerable<ParseObject>>(down)),
            (new VerifyTryJoinOtherPlayerRoom(), EVENT_ID.JOIN_ROOM_TRY_JOIN, Task.FromException(down)),
            (new VerifyMakeAndJoinNewQuest(), EVENT_ID.SAVE_NEW_QUEST_INSTANCE, Task.FromException(down)),
            (new VerifyAddPlayerToQuest(), EVENT_ID.ADD_PLAYER_TO_QUEST, Task.FromException(down)),
            (new VerifySavePlayerActiveQuest(), EVENT_ID.SAVE_PLAYER_ACTIVE_QUEST, Task.FromException(down)),
            (new VerifySaveQuestOnceToGetWinLose(), EVENT_ID.SAVE_QUEST_ONCE_TO_GET_WIN_LOSE, Task.FromException(down)),
            (new VerifyJoinRoomRefreshCurrentUser(), EVENT_ID.JOIN_ROOM_REFRESH_CURRENT_USER, Task.FromException<ParseUser>(down)),
            (new VerifyJoinRoomRefreshCurrentQuestObject(), EVENT_ID.JOIN_ROOM_REFRESH_CURRENT_QUEST_OBJECT, Task.FromException<ParseObject>(down)),
            (new VerifyJoinRoomGetPlayerLastSeen(), EVENT_ID.JOIN_ROOM_GET_PLAYER_LAST_SEEN, Task.FromException<IEnumerable<ParseObject>>(down)),
            (new VerifyRoomSaveQuestObject(), EVENT_ID.ROOM_SAVE_QUEST_OBJECT, Task.FromException(down)),
            (new VerifyRoomRefreshQuestObject(), EVENT_ID.ROOM_REFRESH_QUEST_OBJECT, Task.FromException<ParseObject>(down)),
            (new VerifyGetLatestQuestObjectClone(), EVENT_ID.GET_LATEST_QUEST_OBJECT_CLONE, Task.FromException<ParseObject>(down)),
            (new VerifyGetLatestRoomPlayerLastSeenClone(), EVENT_ID.GET_LATEST_ROOM_PLAYER_LAST_SEEN_CLONE, Task.FromException<IEnumerable<ParseObject>>(down)),
            (new VerifyAddCurrentPlayerToRewardTakenList(), EVENT_ID.ADD_CURRENT_PLAYER_TO_REWARD_TAKEN_LIST, Task.FromException(down)),
        };
        // Each action runs twice: once while main.evt carries SUCCESS with a completed task, an id
        // it does not wait for, and once with its own id but a faulted task. Both runs must end in
        // failure. The same action instance is reused, and Named sets its events again each time.
        foreach (var c in cases)
        {
            string name = c.action.GetType().Name;
            main.evt = new ParseDoneEvent(EVENT_ID.SUCCESS, Task.CompletedTask);
            // Assert.True with a message is used instead of Assert.Equal so that a failing case
            // names the action.
            Assert.True("failure" == Run(Named((dynamic)c.action)).ActiveStateName, name + " on another event");
            main.evt = new ParseDoneEvent(c.id, c.faulted);
            Assert.True("failure" == Run(Named((dynamic)c.action)).ActiveStateName, name + " on a fault");
        }
        main.evt = new ParseDoneEvent(EVENT_ID.VERSION_CHECK, Task.FromException<ParseObject>(down));
        Assert.Equal("failure", Run(Named(new VerifyVersionCheckPMA())).ActiveStateName);
        // A ServerSettings object with no fields set fails the version check too, not only a
        // faulted task.
        main.evt = new ParseDoneEvent(EVENT_ID.VERSION_CHECK, Task.FromResult(new ParseObject("ServerSettings")));
        Assert.Equal("failure", Run(Named(new VerifyVersionCheckPMA())).ActiveStateName);
        // main.evt stays this faulted LOGIN event for all three runs, so login, signup and logout
        // verification each fail on it.
        main.evt = new ParseDoneEvent(EVENT_ID.LOGIN, Task.FromException<ParseUser>(down));
        Assert.Equal("failure", Run(Named(new VerifyLogin())).ActiveStateName);
        Assert.Equal("failure", Run(Named(new VerifySignup())).ActiveStateName);
        Assert.Equal("failure", Run(Named(new VerifyLogout())).ActiveStateName);
        // ObjectNotFound is singled out: it leads to invalidQuestId instead of failure.
        main.evt = new ParseDoneEvent(EVENT_ID.GET_ACTIVE_QUEST, Task.FromException<ParseObject>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "gone")));
        Assert.Equal("invalidQuestId", Run(Named(new VerifyGetActiveQuest())).ActiveStateName);
    }

    [Fact]
    public void VerifyReallyInRoomTrimsToMaxPlayerFirst()
    {
        StartLobby();
        var players = new List<ParseUser>();
        // The last sign-up, me, becomes the current user and ends up third in playersJoinedPO.
        foreach (string name in new[] { "a", "b", "me" })
        {
            ParseUser user = new ParseUser { Username = name, Password = name };
            user.SignUpAsync().Wait();
            players.Add(user);
        }
        ParseObject quest = new ParseObject("Quest1Instance");
        quest["maxPlayer"] = 3;
        quest["playersJoinedPO"] = players;
        main.SetQuestObject(quest);
        Assert.Equal("successful", Run(Named(new VerifyReallyInRoom())).ActiveStateName);
        // With maxPlayer 2 the list is cut to its first two entries, a and b, so me falls outside
        // the room and the check fails. The next assertion shows that the cut is written back to
        // the quest object.
        quest["maxPlayer"] = 2;
        Assert.Equal("failure", Run(Named(new VerifyReallyInRoom())).ActiveStateName);
        Assert.Equal(2, quest.Get<IList<ParseUser>>("playersJoinedPO").Count);
    }
}

public class AccountTests : TestBase
{
    static MultiplayerConst Consts(string settingsId)
    {
        // SERVER_SETTING_ID is set before the object is activated, so the id is in place when the
        // component loads.
        MultiplayerConst consts = Make<MultiplayerConst>();
        consts.SERVER_SETTING_ID = settingsId;
        consts.gameObject.SetActive(true);
        return consts;
    }

    /// <summary>The older login's component with its FSM, before it is loaded.</summary>
    static ParseNewPerspective Perspective(string version)
    {
        // The settings are saved with the given version string and 50, and the MultiplayerConst
        // points at the id returned for them.
        Consts(Lobby.SaveServerSettings(version, 50));
        ParseNewPerspective perspective = Make<ParseNewPerspective>();
        perspective.loginFSM = perspective.gameObject.AddComponent<PlayMakerFSM>();
        return perspective;
    }

    [Fact]
    public void OlderLoginRunsLoginMachineThroughParseNewPerspective()
    {
        ParseNewPerspective perspective = Perspective("rev.0");
        perspective.txtLog = perspective.gameObject.AddComponent<Text>();
        perspective.gameObject.SetActive(true);
        // AutoLogin is asynchronous. The test waits until evt holds a LOGIN event, by which point
        // the current user is named after the device identifier.
        perspective.AutoLogin();
        Await(() => perspective.evt != null && perspective.evt.eventID == EVENT_ID.LOGIN);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, ParseUser.CurrentUser.Username);
        perspective.OnLoginSuccessful();
        Assert.Equal("Login successful! " + SystemInfo.deviceUniqueIdentifier, perspective.txtLog.text);
        // The failure handler overwrites the log with "Login failure! ", trailing space included,
        // and SetDebugText replaces the text outright.
        perspective.OnLoginFailure();
        Assert.Equal("Login failure! ", perspective.txtLog.text);
        perspective.SetDebugText("debug");
        Assert.Equal("debug", perspective.txtLog.text);
    }

    [Fact]
    public void OlderLoginStopsOnAVersionMismatch()
    {
        ParseNewPerspective perspective = Perspective("rev.9");
        perspective.gameObject.SetActive(true);
        perspective.AutoLogin();
        Await(() => perspective.evt != null);
        // A further simulated second gives any later step time to run. evt must still be
        // VERSION_CHECK, and neither a stored _User nor a current user may exist.
        Host.Run(1f);
        Assert.Equal(EVENT_ID.VERSION_CHECK, perspective.evt.eventID);
        Assert.Empty(ParseObject.GetQuery("_User").FindAsync().Result);
        Assert.Null(ParseUser.CurrentUser);
    }

    [Fact]
    public void OlderLoginReportsAFailedLogin()
    {
        // The device-identifier username is already taken with a different password, so the login
        // that AutoLogin attempts reports an error.
        new ParseUser { Username = SystemInfo.deviceUniqueIdentifier, Password = "other" }.SignUpAsync().Wait();
        ParseNewPerspective perspective = Perspective("rev.0");
        perspective.gameObject.SetActive(true);
        string log = Captured(() =>
        {
            perspective.AutoLogin();
            Await(() => perspective.evt != null && perspective.evt.eventID == EVENT_ID.LOGIN);
        });
        Assert.Contains("LoginMachine Error!", log);
        Assert.DoesNotContain("Completed Successfully", log);
    }

    [Fact]
    public void ParseLogoutLogsOutWhenLoaded()
    {
        new ParseUser { Username = "me", Password = "me" }.SignUpAsync().Wait();
        Make<ParseLogout>().gameObject.SetActive(true);
        // No frame is run, so activating ParseLogout alone must clear the current user.
        Assert.Null(ParseUser.CurrentUser);
    }

    /// <summary>
    /// A null percentage leaves openPlayerPercentage off the settings object, and a null roll
    /// leaves MP_UNLOCK_ROLL as it was. The helper waits for the preview's private done flag and
    /// then runs one more frame.
    /// </summary>
    MultiplayerPreview Preview(int? percentage, int? roll)
    {
        ParseObject settings = new ParseObject("ServerSettings");
        if (percentage != null) settings["openPlayerPercentage"] = percentage.Value;
        settings.SaveAsync().Wait();
        Consts(settings.ObjectId);
        if (roll != null) PlayerPrefs.SetInt("MP_UNLOCK_ROLL", roll.Value);
        MultiplayerPreview preview = Make<MultiplayerPreview>();
        preview.gameObject.SetActive(true);
        Await(() => Field<bool>(preview, "done"));
        Host.Frame();
        return preview;
    }

    [Fact]
    public void MultiplayerUnlocksAtOrUnderTheServersPercentage()
    {
        // A roll of 50 against 50 percent unlocks and 51 does not, and a missing percentage keeps
        // even a roll of 0 locked. Once the key is deleted the preview draws and stores a new roll
        // between 0 and 99, and 100 percent unlocks any such roll.
        Assert.True(Preview(50, 50).IsUnlocked);
        Assert.False(Preview(50, 51).IsUnlocked);
        Assert.False(Preview(null, 0).IsUnlocked);
        PlayerPrefs.DeleteKey("MP_UNLOCK_ROLL");
        Assert.True(Preview(100, null).IsUnlocked);
        Assert.InRange(PlayerPrefs.GetInt("MP_UNLOCK_ROLL", -1), 0, 99);
    }

    [Fact]
    public void PreviewChildrenFollowTheUnlock()
    {
        // A roll of 80 against 50 percent leaves multiplayer locked, so enableIfLock turns the
        // inactive child on.
        Preview(50, 80);
        EnableDisableMultiplayerPreview toggle = Make<EnableDisableMultiplayerPreview>();
        GameObject child = new GameObject("Child");
        child.transform.SetParent(toggle.transform, false);
        toggle.enableIfLock = true;
        toggle.gameObject.SetActive(true);
        child.SetActive(false);
        Host.Frame();
        Assert.True(child.activeSelf);
        // enableIfLock stays true. With disableIfLock set as well, the child ends up inactive.
        toggle.disableIfLock = true;
        Host.Frame();
        Assert.False(child.activeSelf);
    }

    [Fact]
    public void InitUserStacksOnePanelPerStoredToken()
    {
        GameObject canvas = new GameObject("Canvas") { tag = "UICanvas" };
        GameObject prefab = Host.Prefab("UserPanel");
        PanelUserSetPosAndValue panel = prefab.AddComponent<PanelUserSetPosAndValue>();
        panel.txtToken = prefab.AddComponent<Text>();
        // A height of 50 sets the stacking step, so the two panels land at y 0 and -50, each one
        // height below the previous one.
        prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 50);
        InitUser init = Make<InitUser>();
        init.prefab = prefab.transform;
        init.gameObject.SetActive(true);

        PlayerPrefsX.SetStringArray("user_account_tokens", new[] { "tokenA", "tokenB" });
        init.Refresh();
        Host.Frame();
        Text[] panels = ChildTexts(canvas.transform);
        Assert.Equal(new[] { "tokenA", "tokenB" }, panels.Select(t => t.text));
        Assert.Equal(new[] { 0f, -50f }, panels.Select(t => t.GetComponent<RectTransform>().anchoredPosition.y));

        // With the key deleted, Refresh must also remove the panels made earlier, leaving the
        // canvas empty.
        PlayerPrefs.DeleteKey("user_account_tokens");
        init.Refresh();
        Host.Frame();
        Assert.Equal(0, canvas.transform.childCount);
    }

    [Fact]
    public void QuestPanelsStackUnderTheCanvas()
    {
        GameObject canvas = new GameObject("Canvas") { tag = "UICanvas" };
        // instanceCount is reset so that the first panel is placed at y 0; with a height of 40 the
        // second goes to -40.
        QuestManager.instanceCount = 0;
        for (int i = 0; i < 2; i++)
        {
            PanelQuestSetPosAndValue panel = Make<PanelQuestSetPosAndValue>();
            panel.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 40);
            panel.txtToken = panel.gameObject.AddComponent<Text>();
            panel.SetText("quest" + i);
            panel.gameObject.SetActive(true);
        }
        Host.Frame();
        Assert.Equal(new[] { 0f, -40f }, ChildTexts(canvas.transform).Select(t => t.GetComponent<RectTransform>().anchoredPosition.y));
        Assert.Equal("quest1", ChildTexts(canvas.transform)[1].text);
    }

    [Fact]
    public void LoginWithAnyUsernameLogsInWithTheTypedName()
    {
        new ParseUser { Username = "bob", Password = "bob" }.SignUpAsync().Wait();
        ParseUser.LogOutAsync().Wait();
        LoginWithAnyUsername login = Make<LoginWithAnyUsername>();
        login.txtUsername = login.gameObject.AddComponent<InputField>();
        login.txtUsername.text = "bob";
        login.DoLogin();
        Await(() => ParseUser.CurrentUser != null);
        Assert.Equal("bob", ParseUser.CurrentUser.Username);
    }

    [Fact]
    public void TokenLoginAndNewAccountAreNotAvailableYet()
    {
        string said = Captured(() =>
        {
            Make<LoginWithToken>().DoLogin();
            Make<CreateNewUserAccount>().DoCreateUserAccount();
        });
        // Splitting on the message gives one more piece than there are occurrences, so 2 means
        // each call printed it exactly once.
        Assert.Equal(2, said.Split("This feature is not available yet").Length - 1);
        Assert.Null(ParseUser.CurrentUser);
    }
}
