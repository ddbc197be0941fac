/*
 * Builds the QuestManager lobby entirely from code and seeds the Parse server with the rows it
 * reads. SaveServerSettings and SaveOpenRoom run first and block until Parse has stored each row.
 * Build then takes the settings row's id, creates the singletons, and hangs every UI field under a
 * QuestManager that is still inactive. It wires the FSMs through BuildFsms and only then activates
 * the QuestManager, so its start-up finds every field set. Each FSM gets an INIT state that caches
 * the QuestManager, followed by states linked by event names; Call turns a QuestManager method
 * into a state action, and EveryFrame drives the room clock.
 */
using System;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Parse;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby scene as the engine would hold it: MultiplayerConst, PubnubManager and the
/// QuestManager with every field it uses and its FSMs, in states joined by the event names
/// QuestManager sends. The example and the tests build the lobby here.
/// </summary>
public class Lobby
{
    /// <summary>
    /// Filled by Build; main is the QuestManager that every FSM action and every Call acts on.
    /// </summary>
    public MultiplayerConst consts;
    public PubnubManager pubnub;
    public QuestManager main;

    /// <summary>PlayMaker's built-in call of a lobby method, as a one-line state.</summary>
    class Call : FsmStateAction
    {
        readonly Action action;
        public Call(Action action) { this.action = action; }

        /// <summary>
        /// The action runs when the state is entered and Finish ends it at once, so a state holding
        /// only a Call sends FINISHED straight away; that is why most Call states below lead on
        /// with On("FINISHED", ...).
        /// </summary>
        public override void OnEnter()
        {
            action();
            Finish();
        }
    }

    /// <summary>PlayMaker's every-frame call of a lobby method, while its object is active.</summary>
    class EveryFrame : MonoBehaviour
    {
        /// <summary>
        /// Update runs only while this object is active in the hierarchy. The clock sits under the
        /// Room panel, which starts inactive, so the client simulation ticks only while the room is
        /// shown.
        /// </summary>
        public Action action;
        void Update() { action(); }
    }

    /// <summary>
    /// One pair of events is handed to all the verify actions below, and the transitions name those
    /// same events as SUCCESS and FAILURE.
    /// </summary>
    static readonly FsmEvent S = new FsmEvent("SUCCESS"), F = new FsmEvent("FAILURE");

    /// <summary>The server's settings row, as the game's server holds it.</summary>
    public static string SaveServerSettings(string version, int openPlayerPercentage)
    {
        ParseObject settings = new ParseObject("ServerSettings");
        settings["version"] = version;
        settings["openPlayerPercentage"] = openPlayerPercentage;
        // Wait blocks until the row is stored, so ObjectId has been assigned by the time it is
        // returned and passed to Build.
        settings.SaveAsync().Wait();
        return settings.ObjectId;
    }

    /// <summary>An open room of another player, who has killed some zombies.</summary>
    public static ParseObject SaveOpenRoom(string nickname, int kills, int maxPlayer = 4)
    {
        // The other player's username and password are both the nickname plus -device. Signing up
        // logs that user in, so LogOutAsync follows and leaves no current user before the lobby's
        // own player logs in.
        ParseUser other = new ParseUser { Username = nickname + "-device", Password = nickname + "-device" };
        other["nickname"] = nickname;
        other.SignUpAsync().Wait();
        ParseUser.LogOutAsync().Wait();

        ParseObject message = new ParseObject("RoomMessage");
        // The user's ObjectId exists here only because SignUpAsync was waited on.
        message["userID"] = other.ObjectId;
        message["messageType"] = (int)QuestManager.MessageType.KILLED_ZOMBIE;
        message["zombieKilled"] = kills;
        message["dateTime"] = DateTime.UtcNow.AddMinutes(-30);

        ParseObject room = new ParseObject("Quest1Instance");
        room["maxPlayer"] = maxPlayer;
        room["zombiesTotal"] = 1000;
        // With kills 37, the room keeps 1000 - 37 = 963 zombies left. The quest started 5 hours
        // ago under a limit of 2 * 24 * 3600 = 172800 seconds (48 hours), so about 43 hours
        // remain; the last save and the message are both 30 minutes old.
        room["zombiesLeft"] = 1000 - kills;
        room["questTimeLimit"] = 2 * 24 * 3600;
        room["questStartTimeMark"] = DateTime.UtcNow.AddHours(-5);
        room["questLastSaveMark"] = DateTime.UtcNow.AddMinutes(-30);
        room.AddToList("playersJoinedPO", other);
        // The message is not saved on its own; it reaches Parse with the room's SaveAsync, which
        // also stores new objects the room points to.
        room.AddToList("messageLogPO", message);
        room.SaveAsync().Wait();
        return room;
    }

    /// <summary>
    /// The GameObject is deactivated before the component is added, so with active false the
    /// component's Awake waits until the object is switched on; Build relies on this to set fields
    /// first. SetParent with false keeps the local transform values, and a null parent leaves a
    /// root object.
    /// </summary>
    static T Ui<T>(string name, Transform parent, bool active = true) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Same as Ui, but adds no component; used for containers that only group children.
    /// </summary>
    static Transform Panel(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent, false);
        return go.transform;
    }

    /// <summary>
    /// Popups start hidden, while their Text child is active, so the text shows as soon as the
    /// popup does.
    /// </summary>
    static PanelPopup Popup(string name, Transform parent)
    {
        PanelPopup popup = Ui<PanelPopup>(name, parent, false);
        popup.text = Ui<Text>("Text", popup.transform);
        return popup;
    }

    /// <summary>
    /// Input panels likewise start hidden, with an active InputField child.
    /// </summary>
    static PanelInput InputPanel(string name, Transform parent)
    {
        PanelInput panel = Ui<PanelInput>(name, parent, false);
        panel.input = Ui<InputField>("Input", panel.transform);
        return panel;
    }

    /// <summary>
    /// Each FSM lives on its own child object of the QuestManager, so main must already be set. Its
    /// INIT state, added first, holds a QuestManagerCache action that is given the QuestManager in
    /// an FsmObject. On FINISHED it moves to afterInit, which is IDLE unless the caller names
    /// another state; RefreshFSM and RefreshRoomUserFSM pass STOPPED.
    /// </summary>
    PlayMakerFSM Fsm(string name, string afterInit = "IDLE")
    {
        PlayMakerFSM fsm = Ui<PlayMakerFSM>(name, main.transform);
        fsm.Fsm.State("INIT", new QuestManagerCache { mainObject = new FsmObject { Value = main } }).On("FINISHED", afterInit);
        return fsm;
    }

    /// <summary>Builds the lobby and activates it in script execution order, MultiplayerConst first.</summary>
    public static Lobby Build(string serverSettingId)
    {
        Lobby lobby = new Lobby();
        // MultiplayerConst is made inactive so SERVER_SETTING_ID is set before its Awake runs.
        // Activating it on the next line runs its start-up before any later object exists.
        lobby.consts = Ui<MultiplayerConst>("MultiplayerConst", null, false);
        lobby.consts.SERVER_SETTING_ID = serverSettingId;
        lobby.consts.gameObject.SetActive(true);
        // PubnubManager and PlayingDataManager are active root objects, so they wake at once,
        // still before the QuestManager.
        lobby.pubnub = Ui<PubnubManager>("PubnubManager", null);
        Ui<PlayingDataManager>("PlayingDataManager", null);

        Transform canvas = new GameObject("UICanvas") { tag = "UICanvas" }.transform;
        // The QuestManager stays inactive until the end of Build, after every field below and all
        // FSMs have been assigned.
        QuestManager m = lobby.main = Ui<QuestManager>("QuestManager", canvas, false);
        m.gameObject.AddComponent<GotoScene>().sceneName = "MainMenu";
        Transform t = m.transform;

        m.txtUsername = Ui<InputField>("Username", t);
        m.txtUsernameDisplay = Ui<Text>("UsernameDisplay", t);
        m.txtNickname = Ui<InputField>("Nickname", t);
        m.popup = Popup("Popup", t);
        m.popupDC = Popup("PopupDisconnected", t);
        m.popupWrongVersion = Popup("PopupWrongVersion", t);
        // Only the disconnect and wrong-version popups get a fixed localised text here.
        m.popupDC.text.text = QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.DISCONNECT);
        m.popupWrongVersion.text.text = QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.WRONG_VERSION);
        m.popupDisclaimer = Popup("PopupDisclaimer", t);
        m.popupReward = Popup("PopupReward", t);
        m.popupFeedback = InputPanel("PopupFeedback", t);
        m.pnlEnterProfileName = InputPanel("EnterProfileName", t);
        m.loading = Ui<PanelLoading>("Loading", t, false);
        m.loading.img = Ui<Image>("Spinner", m.loading.transform);
        m.pnlSelectQuest = Panel("SelectQuest", t);

        // The room panel starts hidden; Program treats it being active as the sign that a room was
        // joined.
        Transform room = m.pnlRoom = Panel("Room", t, false);
        Ui<EveryFrame>("Clock", room).action = m.DoClientSimulation;
        RectTransform scroll = (RectTransform)Panel("Scroll", room);
        scroll.sizeDelta = new Vector2(400, 100);
        m.playerListManager = Ui<PlayerListManager>("PlayerList", scroll);
        // Four 400 by 40 rows, 160 high together, are made inside a 400 by 100 scroll area; four
        // matches SaveOpenRoom's default maxPlayer.
        m.playerListManager.items = new PlayerListItem[4];
        for (int i = 0; i < 4; i++)
        {
            PlayerListItem item = m.playerListManager.items[i] = Ui<PlayerListItem>("Row" + i, m.playerListManager.transform);
            item.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 40);
            item.txtRank = Ui<Text>("Rank", item.transform);
            item.txtName = Ui<Text>("Name", item.transform);
            item.txtStat = Ui<Text>("Stat", item.transform);
            item.txtContributes = Ui<Text>("Contributes", item.transform);
        }
        // The message prefab gets a Text and a height of 120, and MessageListManager receives its
        // transform. Program reads each message from the Text on the list's children.
        GameObject messagePrefab = Host.Prefab("Message");
        messagePrefab.AddComponent<Text>();
        messagePrefab.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 120);
        m.messageListManager = Ui<MessageListManager>("MessageList", room);
        m.messageListManager.prefab = messagePrefab.transform;

        m.sliderProgress = Ui<Slider>("Progress", room);
        m.txtProgress = Ui<Text>("ProgressText", room);
        m.sliderTimeLimit = Ui<Slider>("TimeLimit", room);
        m.txtTimeLimit = Ui<Text>("TimeLimitText", room);
        // The action buttons come in this order: GoKillZombies first, then Feedback.
        m.btnActions = new[] { Ui<Button>("GoKillZombies", room), Ui<Button>("Feedback", room) };
        m.txtLeaderboard = Ui<Text>("Leaderboard", room);
        m.txtRank = Ui<Text>("Rank", room);
        m.txtContribution = Ui<Text>("Contribution", room);
        m.txtDebug = Ui<Text>("Debug", room);
        m.rewardFeedbackRoot = Panel("RewardFeedback", room);
        m.txtKill = Ui<Text>("Kill", m.rewardFeedbackRoot);
        // The kill text and the current reward text each carry a ScoreCountOnEnable, which is also
        // stored in a QuestManager field of its own.
        m.txtKillScoreCountOnEnableComponent = m.txtKill.gameObject.AddComponent<ScoreCountOnEnable>();
        m.txtCurrentReward = Ui<Text>("CurrentReward", m.rewardFeedbackRoot);
        m.txtCurrentRewardScoreCountOnEnableComponent = m.txtCurrentReward.gameObject.AddComponent<ScoreCountOnEnable>();
        m.txtRank1Reward = Ui<Text>("Rank1Reward", room);
        m.txtRank2Reward = Ui<Text>("Rank2Reward", room);
        m.txtRank3Reward = Ui<Text>("Rank3Reward", room);
        // Each of the three rank reward labels gets an Outline; rankLabelOutlineColor is yellow
        // and rankLabelDefaultColor is black.
        m.rank1Outline = m.txtRank1Reward.gameObject.AddComponent<Outline>();
        m.rank2Outline = m.txtRank2Reward.gameObject.AddComponent<Outline>();
        m.rank3Outline = m.txtRank3Reward.gameObject.AddComponent<Outline>();
        m.rankLabelOutlineColor = Color.yellow;
        m.rankLabelDefaultColor = Color.black;
        // Three reward amounts, one per label from Rank1Reward to Rank3Reward: 1000, 500 and 250.
        m.rankToRewardGiven = new[] { 1000, 500, 250 };
        m.multiplayerSettings = Ui<GarraRix.MultiplayerSettings>("MultiplayerSettings", t);
        m.multiplayerSettings.KILL_REWARD_MULTIPLIER = 10;

        // BuildFsms needs the popups already made, because the Disconnected state binds
        // m.popupDC.ShowUp when it is built, and binding a method of a null object throws.
        lobby.BuildFsms();
        // Activating the QuestManager last runs its Awake, and later its Start, with all fields
        // and FSMs in place.
        m.gameObject.SetActive(true);
        return lobby;
    }

    void BuildFsms()
    {
        QuestManager m = main;

        // Login chain: Start leads through version check, signup, logout and login. Each step is a
        // Start action whose Done event leads to a Verify action that sends SUCCESS or FAILURE.
        // Each end state calls one QuestManager handler and returns to IDLE.
        PlayMakerFSM login = m.loginFSM = Fsm("LoginFSM");
        login.Fsm.State("IDLE").On("Start", "VersionCheck");
        login.Fsm.State("VersionCheck", new StartVersionCheckPMA()).On("VersionCheckDone", "VerifyVersion");
        // A failed version check skips login entirely and reports through OnVersionFailure.
        login.Fsm.State("VerifyVersion", new VerifyVersionCheckPMA { success = S, failure = F }).On("SUCCESS", "Signup").On("FAILURE", "VersionFailed");
        login.Fsm.State("VersionFailed", new Call(m.OnVersionFailure)).On("FINISHED", "IDLE");
        login.Fsm.State("Signup", new StartSignup()).On("SignupDone", "VerifySignup");
        // Signup's outcome does not decide anything: both SUCCESS and FAILURE go on to Logout, so
        // a device that is already signed up still reaches Login.
        login.Fsm.State("VerifySignup", new VerifySignup { success = S, failure = F }).On("SUCCESS", "Logout").On("FAILURE", "Logout");
        login.Fsm.State("Logout", new StartLogout()).On("LogoutDone", "VerifyLogout");
        // Only a failed logout or a failed login ends in LoginFailed.
        login.Fsm.State("VerifyLogout", new VerifyLogout { success = S, failure = F }).On("SUCCESS", "Login").On("FAILURE", "LoginFailed");
        login.Fsm.State("Login", new StartLogin()).On("LoginDone", "VerifyLogin");
        login.Fsm.State("VerifyLogin", new VerifyLogin { success = S, failure = F }).On("SUCCESS", "LoginSuccessful").On("FAILURE", "LoginFailed");
        login.Fsm.State("LoginSuccessful", new Call(m.OnLoginSuccessful)).On("FINISHED", "IDLE");
        login.Fsm.State("LoginFailed", new Call(m.OnLoginFailure)).On("FINISHED", "IDLE");

        // Join chain: after the nickname is saved, CheckActiveQuest chooses between refreshing a
        // quest the player already has and searching rooms. A FAILURE there, or an INVALID stored
        // quest id, leads to FindRooms. TryJoin sends FULL when no room has space; the new-quest
        // branch then makes a quest, adds the player, saves it as the active quest and saves it
        // once more. The three paths meet at RefreshUser, and every FAILURE ends in Failed.
        PlayMakerFSM join = m.joinRoomFSM = Fsm("JoinRoomFSM");
        join.Fsm.State("IDLE").On("Start", "SaveNickname");
        join.Fsm.State("SaveNickname", new ParseSaveUserNickname()).On("SaveUserNicknameDone", "VerifyNickname");
        join.Fsm.State("VerifyNickname", new VerifySaveUserNickname { successful = S, failure = F }).On("SUCCESS", "CheckActiveQuest").On("FAILURE", "Failed");
        join.Fsm.State("CheckActiveQuest", new CheckHaveActiveQuest { successful = S, failure = F }).On("SUCCESS", "GetActiveQuest").On("FAILURE", "FindRooms");
        join.Fsm.State("GetActiveQuest", new ParseGetActiveQuest()).On("GetActiveQuestDone", "VerifyActiveQuest");
        join.Fsm.State("VerifyActiveQuest", new VerifyGetActiveQuest { successful = S, failure = F, invalidQuestId = new FsmEvent("INVALID") })
            .On("SUCCESS", "CacheActiveQuest").On("FAILURE", "Failed").On("INVALID", "FindRooms");
        join.Fsm.State("CacheActiveQuest", new CacheActiveQuest { successful = S, failure = F }).On("SUCCESS", "RefreshUser").On("FAILURE", "Failed");
        join.Fsm.State("FindRooms", new ParseFindAvailableRooms()).On("FindAvailableRoomDone", "TryJoin");
        join.Fsm.State("TryJoin", new TryJoinOtherPlayerRoom { failure = F, allRoomsAreFull = new FsmEvent("FULL") })
            .On("FAILURE", "Failed").On("FULL", "MakeQuest").On("TryJoinOtherPlayerRoomDone", "VerifyTryJoin");
        join.Fsm.State("VerifyTryJoin", new VerifyTryJoinOtherPlayerRoom { successful = S, failure = F }).On("SUCCESS", "RefreshUser").On("FAILURE", "Failed");
        join.Fsm.State("MakeQuest", new ParseMakeAndJoinNewQuest()).On("MakeNewQuestDone", "VerifyMakeQuest");
        join.Fsm.State("VerifyMakeQuest", new VerifyMakeAndJoinNewQuest { successful = S, failure = F }).On("SUCCESS", "AddPlayer").On("FAILURE", "Failed");
        join.Fsm.State("AddPlayer", new ParseAddPlayerToQuest()).On("AddPlayerToQuestDone", "VerifyAddPlayer");
        join.Fsm.State("VerifyAddPlayer", new VerifyAddPlayerToQuest { successful = S, failure = F }).On("SUCCESS", "SaveActiveQuest").On("FAILURE", "Failed");
        join.Fsm.State("SaveActiveQuest", new ParseSavePlayerActiveQuest()).On("SavePlayerActiveQuestDone", "VerifySaveActiveQuest");
        join.Fsm.State("VerifySaveActiveQuest", new VerifySavePlayerActiveQuest { successful = S, failure = F }).On("SUCCESS", "SaveOnce").On("FAILURE", "Failed");
        join.Fsm.State("SaveOnce", new ParseSaveQuestOnceToGetWinLose()).On("SaveQuestOnceToGetWinLoseDone", "VerifySaveOnce");
        join.Fsm.State("VerifySaveOnce", new VerifySaveQuestOnceToGetWinLose { successful = S, failure = F }).On("SUCCESS", "RefreshUser").On("FAILURE", "Failed");
        join.Fsm.State("RefreshUser", new ParseJoinRoomRefreshCurrentUser()).On("JoinRoomRefreshCurrentUserDone", "VerifyRefreshUser");
        join.Fsm.State("VerifyRefreshUser", new VerifyJoinRoomRefreshCurrentUser { successful = S, failure = F }).On("SUCCESS", "RefreshQuest").On("FAILURE", "Failed");
        // SUCCESS here only means the request was sent; RefreshingQuest has no action and waits
        // for its Done event. LastSeen and GettingLastSeen work the same way.
        join.Fsm.State("RefreshQuest", new ParseJoinRoomRefreshCurrentQuestObject { successful = S, failure = F }).On("SUCCESS", "RefreshingQuest").On("FAILURE", "Failed");
        join.Fsm.State("RefreshingQuest").On("JoinRoomRefreshCurrentQuestObjectDone", "VerifyRefreshQuest");
        join.Fsm.State("VerifyRefreshQuest", new VerifyJoinRoomRefreshCurrentQuestObject { successful = S, failure = F }).On("SUCCESS", "LastSeen").On("FAILURE", "Failed");
        join.Fsm.State("LastSeen", new ParseJoinRoomGetPlayerLastSeen { successful = S, failure = F }).On("SUCCESS", "GettingLastSeen").On("FAILURE", "Failed");
        join.Fsm.State("GettingLastSeen").On("JoinRoomGetPlayerLastSeenDone", "VerifyLastSeen");
        join.Fsm.State("VerifyLastSeen", new VerifyJoinRoomGetPlayerLastSeen { successful = S, failure = F }).On("SUCCESS", "ReallyInRoom").On("FAILURE", "Failed");
        // VerifyReallyInRoom is the last check before the join counts as successful.
        join.Fsm.State("ReallyInRoom", new VerifyReallyInRoom { successful = S, failure = F }).On("SUCCESS", "Joined").On("FAILURE", "Failed");
        // Pubnub is registered before OnJoinRoomSuccessful is called, both within the same state.
        join.Fsm.State("Joined", new Call(() => { m.RegisterPubnub(); m.OnJoinRoomSuccessful(); })).On("FINISHED", "IDLE");
        join.Fsm.State("Failed", new Call(m.OnJoinRoomFailure)).On("FINISHED", "IDLE");

        // CoreFSM drives the lobby. Start begins login, while the save, refresh and reward
        // requests each enter from IDLE by their own event and come back to IDLE.
        PlayMakerFSM core = m.coreFSM = Fsm("CoreFSM");
        // isLogined is set false on every build, before the FSM runs.
        core.FsmVariables.GetFsmBool("isLogined").Value = false;
        // IDLE also takes JoinRoomSuccessful and JoinRoomFailure, so a join result is handled
        // whether it arrives during JoinRoom or after CoreFSM is back in IDLE.
        core.Fsm.State("IDLE").On("Start", "Login").On("SaveRoom", "SaveRoom").On("RefreshRoomGUI", "RefreshRoomGUI")
            .On("RefreshRoomUserGUI", "RefreshRoomUserGUI").On("TakeReward", "TakeReward")
            .On("JoinRoomSuccessful", "ShowRoom").On("JoinRoomFailure", "JoinRoomFailed");
        // Login waits here for one of three events; LoginSuccessful goes straight on to joining a
        // room.
        core.Fsm.State("Login", new Call(() => { m.ShowLoading(); m.DoLogin(); }))
            .On("LoginSuccessful", "JoinRoom").On("LoginFailure", "LoginFailed").On("VersionFailure", "VersionFailed");
        // Both failure states close the loading panel and then show the matching localised
        // message.
        core.Fsm.State("LoginFailed", new Call(() => { m.CloseLoading(); m.DoPopup((int)LOCALISE_MESSAGE_TYPE.UNABLE_TO_LOGIN); })).On("FINISHED", "IDLE");
        // A version failure only closes loading here; this state shows no popup.
        core.Fsm.State("VersionFailed", new Call(m.CloseLoading)).On("FINISHED", "IDLE");
        core.Fsm.State("JoinRoom", new Call(m.DoJoinRoom)).On("JoinRoomSuccessful", "ShowRoom").On("JoinRoomFailure", "JoinRoomFailed");
        core.Fsm.State("JoinRoomFailed", new Call(() => { m.CloseLoading(); m.DoPopup((int)LOCALISE_MESSAGE_TYPE.UNABLE_TO_JOIN_QUEST); })).On("FINISHED", "IDLE");
        // Loading and quest selection close before the room opens. The gameplay, user and win/lose
        // views are then refreshed in that order.
        core.Fsm.State("ShowRoom", new Call(() =>
        {
            m.CloseLoading();
            m.CloseQuestSelect();
            m.ShowRoom();
            m.RefreshRoomGameplayGUI();
            m.RefreshRoomUserGUI();
            m.RefreshRoomWinLoseGUI();
        })).On("FINISHED", "IDLE");
        // This state has two actions, and BlockOldRefreshFromOtherClientOnce runs before the save
        // starts. Any FAILURE in the save-and-refresh chain returns to IDLE with no message.
        core.Fsm.State("SaveRoom", new Call(m.BlockOldRefreshFromOtherClientOnce), new ParseRoomSaveQuestObject { successful = S, failure = F }).On("SUCCESS", "SavingRoom").On("FAILURE", "IDLE");
        core.Fsm.State("SavingRoom").On("RoomSaveQuestObjectDone", "VerifySaveRoom");
        core.Fsm.State("VerifySaveRoom", new VerifyRoomSaveQuestObject { successful = S, failure = F }).On("SUCCESS", "RefreshRoom").On("FAILURE", "IDLE");
        core.Fsm.State("RefreshRoom", new ParseRoomRefreshQuestObject { successful = S, failure = F }).On("SUCCESS", "RefreshingRoom").On("FAILURE", "IDLE");
        core.Fsm.State("RefreshingRoom").On("RoomRefreshQuestObjectDone", "VerifyRefreshRoom");
        core.Fsm.State("VerifyRefreshRoom", new VerifyRoomRefreshQuestObject { successful = S, failure = F }).On("SUCCESS", "RoomSaved").On("FAILURE", "IDLE");
        // Other clients are told to refresh, and the local views are redrawn, only after the saved
        // room has been refreshed from the server.
        core.Fsm.State("RoomSaved", new Call(() => { m.PubnubBroadcastRefresh(); m.RefreshRoomGameplayGUI(); m.RefreshRoomWinLoseGUI(); })).On("FINISHED", "IDLE");
        core.Fsm.State("RefreshRoomGUI", new Call(() => { m.RefreshRoomGameplayGUI(); m.RefreshRoomWinLoseGUI(); })).On("FINISHED", "IDLE");
        core.Fsm.State("RefreshRoomUserGUI", new Call(m.RefreshRoomUserGUI)).On("FINISHED", "IDLE");
        // DoTakeReward's Call finishes, but FINISHED has no transition here. The state leaves only
        // on the lowercase events successful or failure, not on SUCCESS or FAILURE.
        core.Fsm.State("TakeReward", new Call(m.DoTakeReward)).On("successful", "IDLE").On("failure", "IDLE");

        // RefreshFSM goes from INIT to STOPPED, not IDLE, and accepts RefreshRoom only after
        // Start.
        PlayMakerFSM refresh = m.refreshFSM = Fsm("RefreshFSM", "STOPPED");
        refresh.Fsm.State("STOPPED").On("Start", "IDLE");
        refresh.Fsm.State("IDLE").On("RefreshRoom", "GetClone");
        refresh.Fsm.State("GetClone", new ParseGetLatestQuestObjectClone { successful = S, failure = F }).On("SUCCESS", "Fetching").On("FAILURE", "IDLE");
        refresh.Fsm.State("Fetching").On("GetLatestQuestObjectCloneDone", "VerifyClone").On("HardReset", "IDLE");
        // A verified clone parks the FSM in READY TO SWAP until Reset or HardReset; HardReset also
        // cancels a fetch in progress.
        refresh.Fsm.State("VerifyClone", new VerifyGetLatestQuestObjectClone { successful = S, failure = F }).On("SUCCESS", "READY TO SWAP").On("FAILURE", "IDLE");
        refresh.Fsm.State("READY TO SWAP").On("Reset", "IDLE").On("HardReset", "IDLE");

        PlayMakerFSM users = m.refreshRoomUserFSM = Fsm("RefreshRoomUserFSM", "STOPPED");
        users.Fsm.State("STOPPED").On("Start", "Alive");
        // On Start, the user refresher broadcasts once that this player is alive, then waits in
        // IDLE for RefreshRoomUser.
        users.Fsm.State("Alive", new Call(m.PubnubBroadcastAlive)).On("FINISHED", "IDLE");
        users.Fsm.State("IDLE").On("RefreshRoomUser", "GetClone");
        users.Fsm.State("GetClone", new ParseGetLatestRoomPlayerLastSeenClone { successful = S, failure = F }).On("SUCCESS", "Fetching").On("FAILURE", "IDLE");
        users.Fsm.State("Fetching").On("GetLatestRoomPlayerLastSeenCloneDone", "VerifyClone").On("HardReset", "IDLE");
        users.Fsm.State("VerifyClone", new VerifyGetLatestRoomPlayerLastSeenClone { successful = S, failure = F }).On("SUCCESS", "READY TO SWAP").On("FAILURE", "IDLE");
        users.Fsm.State("READY TO SWAP").On("Reset", "IDLE").On("HardReset", "IDLE");

        PlayMakerFSM disconnect = m.disconnectFSM = Fsm("DisconnectFSM");
        disconnect.Fsm.State("IDLE").On("Disconnected", "Disconnected");
        // Disconnected has no outgoing transition, so once the popup is shown the FSM stays there.
        disconnect.Fsm.State("Disconnected", new Call(m.popupDC.ShowUp));

        PlayMakerFSM reward = m.rewardFSM = Fsm("RewardFSM");
        // Reward chain: a reward already taken is refused. Otherwise an old refresh from another
        // client is blocked once, and the player is added to the taken list.
        reward.Fsm.State("IDLE").On("Start", "CheckTaken");
        reward.Fsm.State("CheckTaken", new CheckRewardAlreadyTaken { successful = S, failure = F }).On("SUCCESS", "Refused").On("FAILURE", "AddToTaken");
        reward.Fsm.State("AddToTaken", new Call(m.BlockOldRefreshFromOtherClientOnce), new ParseAddCurrentPlayerToRewardTakenList()).On("AddCurrentPlayerToRewardTakenListDone", "VerifyTaken");
        reward.Fsm.State("VerifyTaken", new VerifyAddCurrentPlayerToRewardTakenList { successful = S, failure = F }).On("SUCCESS", "Rewarded").On("FAILURE", "Refused");
        // FinishTakeReward runs before OnTakeRewardSuccessful.
        reward.Fsm.State("Rewarded", new Call(() => { m.FinishTakeReward(); m.OnTakeRewardSuccessful(); })).On("FINISHED", "IDLE");
        reward.Fsm.State("Refused", new Call(() => { m.DoPopup((int)LOCALISE_MESSAGE_TYPE.UNABLE_TO_TAKE_REWARD); m.OnTakeRewardFailure(); })).On("FINISHED", "IDLE");

        PlayMakerFSM nickname = m.localNicknameFSM = Fsm("LocalNicknameFSM");
        nickname.Fsm.State("IDLE").On("Start", "Ask");
        // Ask stays put after showing the popup, since only ACCEPTED_NICKNAME leads out.
        nickname.Fsm.State("Ask", new Call(m.DoPopupAskForLocalNickname)).On("ACCEPTED_NICKNAME", "Accepted");
        nickname.Fsm.State("Accepted", new Call(m.OnLocalNicknameDone)).On("FINISHED", "IDLE");

        PlayMakerFSM simulation = m.clientSimulatedParticleFeedbackFSM = Fsm("ClientSimulationFSM");
        simulation.Fsm.State("IDLE").On("Stimulate", "Stimulate");
        // zombieKillCount is read from the FSM's variables each time Stimulate is entered, so the
        // value in place when the Stimulate event arrives is the one used.
        simulation.Fsm.State("Stimulate", new Call(() =>
            m.DoClientSimulationForKillZombieAfterSaving(simulation.FsmVariables.GetFsmInt("zombieKillCount").Value))).On("FINISHED", "IDLE");
    }
}
