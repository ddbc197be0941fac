using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Parse;
using System;
using System.Linq;
using System.Threading.Tasks;

public class QuestManager : MonoBehaviour 
{
	public static int instanceCount = 0;
	/// <summary>
	/// Entry rank-1 is the coin bonus for that rank on a win. ComputeRankReward returns 0 past its
	/// length, but RefreshRoomGameplayGUI reads entries 0 to 2 directly, so the array needs at
	/// least three entries.
	/// </summary>
	public int[] rankToRewardGiven;
	public Text txtPlayerList;
	static QuestManager instance_;
	private float REFRESH_RATE = 10f;	
	/// <summary>
	/// A player counts as online in RefreshRoomUserGUI when last seen less than this many seconds
	/// ago; for example 90 s ago is online, 150 s ago is not.
	/// </summary>
	private const float ONLINE_INTERVAL = 120f;
	private const int TIMEOUT_COUNT = 10;

	/// <summary>
	/// Flat amount ShowRewardPopup stores as the whole reward when the quest has no "win" key,
	/// whatever the player's kills or rank.
	/// </summary>
	private const int LOSE_DEFAULT_REWARD = 200;
	
	// Gui binding variabled
	public InputField					txtUsername;
	public Text							txtUsernameDisplay;
	public InputField					txtNickname;	
	public PanelPopup					popup;
	public PanelPopup					popupDC;
	public PanelPopup					popupWrongVersion;
	public PanelPopup					popupDisclaimer;
	public PanelPopup					popupReward;
	public PanelInput					popupFeedback;
	public PanelInput					pnlEnterProfileName;	
	public PanelLoading					loading;
	public Transform					pnlSelectQuest;
	public Transform					pnlRoom;
	public PlayerListManager			playerListManager;
	public MessageListManager   		messageListManager;
	
	//Game state variables	
	private Stack<string>				guidHistory;
	/// <summary>
	/// Every NEW_HASH GUID written into the quest is pushed on guidHistory; guidFailed receives the
	/// GUIDs whose save in TogglePistol came back faulted.
	/// </summary>
	private Stack<string>				guidFailed;
	private float 						refreshTimer;
	private int 						timeout;
	
	//Game state GUI mapped variables
	private Parse.ParseObject			quest;
	/// <summary>
	/// Back buffer filled by the refresh FSM; Update copies it into quest only when coreFSM and the
	/// particle FSM are IDLE, so GUI code never reads an object still being fetched.
	/// </summary>
	private Parse.ParseObject			questClone;
	/// <summary>
	/// Per-player records carrying playerID, lastSeen and optionally nickname; RefreshRoomUserGUI
	/// walks them to derive nicknames and online state.
	/// </summary>
	private IEnumerable<ParseObject>	roomPlayersLastSeen;	
	/// <summary>
	/// Back buffer for roomPlayersLastSeen, swapped in by Update under the same IDLE conditions as
	/// questClone.
	/// </summary>
	private IEnumerable<ParseObject>	roomPlayersLastSeenClone;
	
	private int clientZombiesLeft = -1; // -1 mean not initialized yet
	
	/// <summary>
	/// Rebuilt on every RefreshRoomGameplayGUI call, then copied row by row into playerListManager.
	/// </summary>
	private List<PlayerListItemData>	listPlayerItemData;
	public Slider 						sliderProgress; //safe to remove because test
	public Text							txtProgress; //safe to remove because test
	public Slider						sliderTimeLimit;
	public Text 						txtTimeLimit;
	public Button[]						btnActions; // On finish, they are disabled (such as take reward)
	/// <summary>
	/// Filled both from playersJoinedPO in CalculatePlayersZombiesKilled and from last-seen
	/// records; unknown IDs display as "Player" everywhere.
	/// </summary>
	private Dictionary<string, string>	userIDToNickname;
	/// <summary>
	/// Times taken from ONLINE messages and from the local player's own refresh; they override the
	/// server's lastSeen for the same ID.
	/// </summary>
	private Dictionary<string, DateTime> userIDToLastSeen;
	private Dictionary<string, bool>	userIDToIsOnline;
	
	// Leaderboard GUI
	public Text							txtLeaderboard;
	public Text							txtRank;
	public Text							txtKill;
	public Text							txtContribution;
	public Text							txtCurrentReward;
	public Text							txtDebug; // safe to remove because test
	
	/// <summary>
	/// Taken from the same GameObject in Awake; used to leave the scene for the main menu.
	/// </summary>
	private GotoScene					gotoScene;
	/// <summary>
	/// Read only by the version-failure branch of Update: the first frame shows the wrong-version
	/// popup, and later frames leave the scene once that popup is closed.
	/// </summary>
	private bool						showDisconnectionPopupAlready;
	private bool 						showFailVersionPopupAlready;
	/// <summary>
	/// Set by OnVersionFailure and never cleared, so Update keeps checking the popup every frame
	/// afterwards.
	/// </summary>
	private bool						failVersion;
	private bool 						isShowingDisclaimer;
	/// <summary>
	/// Rebuilt from scratch by CalculatePlayersZombiesKilled: each joined player starts at 0, then
	/// every KILLED_ZOMBIE log entry adds its count to its author.
	/// </summary>
	private Dictionary<string, int> 	playerToTotalZombieKilled;
										
	//Game state non-GUI variables	
	private Queue<ParseDoneEvent> 		eventQueue;
	/// <summary>
	/// Deferred work that Update runs one item per frame, and only while coreFSM is IDLE. Unlike
	/// eventQueue it is used without a lock.
	/// </summary>
	private Queue<Action> 				actionQueue;

	//Synchronization
	public PlayMakerFSM loginFSM;
	public PlayMakerFSM joinRoomFSM;
	public PlayMakerFSM coreFSM;
	public PlayMakerFSM refreshFSM;
	public PlayMakerFSM refreshRoomUserFSM;
	public PlayMakerFSM disconnectFSM;
	public PlayMakerFSM rewardFSM;
	public PlayMakerFSM localNicknameFSM;
	public PlayMakerFSM clientSimulatedParticleFeedbackFSM;
	/// <summary>
	/// Holds the last event handed to OnParseDone.
	/// </summary>
	public ParseDoneEvent evt;
	
	// Login variables
	[HideInInspector]
	public string 						DEFAULT_LOGIN_USERNAME;
	[HideInInspector]
	public string 						DEFAULT_LOGIN_PASSWORD;

	/// <summary>
	/// These flags are set by message, disconnect and return-from-quest handlers. Update consumes
	/// them, so the matching FSM events are sent from Update, and the refresh requests only while
	/// the target FSM is IDLE.
	/// </summary>
	private bool 						needRefreshRoom;
	private bool 						needRefreshRoomUser;
	private bool 						needDisconnect;
	private bool						needToCommitReturnToRoomAction;

	/// <summary>
	/// Set from the quest's saved timestamps in RefreshRoomGameplayGUI, then ticked down per frame
	/// by DoClientSimulation between refreshes.
	/// </summary>
	private TimeSpan					timeLeft;
	
	// Client simulated kill points and current reward values
	[Header("GUI Feedback for Rewards (Nullable)")]
	public Transform					rewardFeedbackRoot; //used to toggle on to trigger animation, NULLABLE
	/// <summary>
	/// Their variableStart and variableEnd are filled in before rewardFeedbackRoot is re-enabled,
	/// so the count-up runs from the old shown value to the new one.
	/// </summary>
	public ScoreCountOnEnable			txtKillScoreCountOnEnableComponent;
	public ScoreCountOnEnable			txtCurrentRewardScoreCountOnEnableComponent;
	/// <summary>
	/// Last values put on screen. 0 means nothing shown yet, which suppresses the count-up
	/// animation; Init resets both to 0.
	/// </summary>
	int 								guiOldKillScore;
	int									guiOldCurrentReward;

	[Header("Rank Outline")]
	public Outline						rank1Outline;
	public Outline						rank2Outline;
	public Outline						rank3Outline;
	public Color						rankLabelOutlineColor;
	public Color						rankLabelDefaultColor;

	// Rank rewards display
	public Text							txtRank1Reward;
	public Text							txtRank2Reward;
	public Text							txtRank3Reward;

	// This internal enum describes the message type in the battle,
	// which mainly use to generate final reward given out to player
	public enum MessageType
	{
		/// <summary>
		/// Stored as an int under "messageType" in room message objects.
		/// CalculatePlayersZombiesKilled counts only KILLED_ZOMBIE and logs an error for every
		/// other value.
		/// </summary>
		KILLED_ZOMBIE 		= 0, // zombieKilled
		TOOK_PISTOL			= 1, // pistolTakenByPO or pistolTakenBy
		INVALID_MESSAGE_TYPE = 2
	}
	
	[Header("Settings Prefab")]
	public GarraRix.MultiplayerSettings multiplayerSettings;

	public void Log(string message)
	{
		Debug.Log(message);
	}
	
	public void QueueAction(Action a)
	{
		// Items run later from Update, one per frame, so a request made while coreFSM is busy
		// waits until it returns to IDLE.
		actionQueue.Enqueue(a);
	}

	public void QueueEvent(ParseDoneEvent e)
	{
		// The lock pairs with the one in Update, so enqueueing from a backend task continuation
		// cannot interleave with the main thread's dequeue.
		lock(eventQueue)
		{
			eventQueue.Enqueue(e);	
		}
	}
	
	// Receive event from web-request backend in callback event queue form
	private void OnParseDone(ParseDoneEvent e)
	{
		evt = e; // Debug only.
		
		// Each event ID maps to exactly one named FSM event. An ID with no case here is dropped
		// without notice.
		switch(e.eventID)
		{
			case EVENT_ID.SIGN_UP:
				loginFSM.SendEvent("SignupDone");
				break;
				
			case EVENT_ID.LOGOUT:
				loginFSM.SendEvent("LogoutDone");
				break;
				
			case EVENT_ID.VERSION_CHECK:
				loginFSM.SendEvent("VersionCheckDone");
				break;
			
			case EVENT_ID.LOGIN:
				loginFSM.SendEvent("LoginDone");
				break;

			case EVENT_ID.SAVE_USER_NICKNAME:
				joinRoomFSM.SendEvent("SaveUserNicknameDone");
				break;
				
			case EVENT_ID.GET_ACTIVE_QUEST:
				joinRoomFSM.SendEvent("GetActiveQuestDone");
				break;

			case EVENT_ID.FIND_AVAILABLE_ROOM:
				joinRoomFSM.SendEvent("FindAvailableRoomDone");
				break;
                         
			case EVENT_ID.JOIN_ROOM_REFRESH_CURRENT_QUEST_OBJECT:
				joinRoomFSM.SendEvent("JoinRoomRefreshCurrentQuestObjectDone");
				break;
				
			case EVENT_ID.ADD_PLAYER_TO_QUEST:
				joinRoomFSM.SendEvent("AddPlayerToQuestDone");
				break;

			case EVENT_ID.SAVE_PLAYER_ACTIVE_QUEST:
				joinRoomFSM.SendEvent("SavePlayerActiveQuestDone");
				break;

			case EVENT_ID.SAVE_NEW_QUEST_INSTANCE:
				joinRoomFSM.SendEvent("MakeNewQuestDone");
				break;
				
			case EVENT_ID.SAVE_QUEST_ONCE_TO_GET_WIN_LOSE:
				joinRoomFSM.SendEvent("SaveQuestOnceToGetWinLoseDone");
				break;
				
			case EVENT_ID.ROOM_REFRESH_QUEST_OBJECT:
				coreFSM.SendEvent("RoomRefreshQuestObjectDone");
				// rewardFSM receives the same refresh completion as coreFSM, so both FSMs can be
				// waiting on this one fetch.
				rewardFSM.SendEvent("RoomRefreshQuestObjectDone");
				break;
	
			case EVENT_ID.ROOM_SAVE_QUEST_OBJECT:
				coreFSM.SendEvent("RoomSaveQuestObjectDone");
				break;

			case EVENT_ID.GET_LATEST_QUEST_OBJECT_CLONE:
				refreshFSM.SendEvent("GetLatestQuestObjectCloneDone");
				break;

			case EVENT_ID.GET_LATEST_ROOM_PLAYER_LAST_SEEN_CLONE:
				refreshRoomUserFSM.SendEvent("GetLatestRoomPlayerLastSeenCloneDone");
				break;

			case EVENT_ID.JOIN_ROOM_GET_PLAYER_LAST_SEEN:
				joinRoomFSM.SendEvent("JoinRoomGetPlayerLastSeenDone");
				break;

			case EVENT_ID.JOIN_ROOM_REFRESH_CURRENT_USER:
				joinRoomFSM.SendEvent("JoinRoomRefreshCurrentUserDone");
				break;

			case EVENT_ID.ADD_CURRENT_PLAYER_TO_REWARD_TAKEN_LIST:
				rewardFSM.SendEvent("AddCurrentPlayerToRewardTakenListDone");
				break;

			case EVENT_ID.JOIN_ROOM_TRY_JOIN:
				joinRoomFSM.SendEvent("TryJoinOtherPlayerRoomDone");
				break;
		}
	}

	public void BlockOldRefreshFromOtherClientOnce()
	{
		// Both background refresh FSMs are reset in the same call, so the quest refresh and the
		// last-seen refresh restart together.
		refreshFSM.SendEvent("HardReset");
		refreshRoomUserFSM.SendEvent("HardReset");
	}

	public void OnLoginSuccessful()
	{
		Debug.Log("Login successful! " + ParseUser.CurrentUser.Username);

		// The FSM bool is set before the event is sent, so the state entered on LoginSuccessful
		// can already read it.
		coreFSM.FsmVariables.GetFsmBool("isLogined").Value = true;
		coreFSM.SendEvent("LoginSuccessful");
	}

	public void OnLoginFailure()
	{
		Debug.Log("Login failure!");
		coreFSM.SendEvent("LoginFailure");		
	}

	public void OnVersionFailure()
	{
		Debug.Log("Version failure!");
		// Set before notifying coreFSM; Update polls this flag every frame to show the
		// wrong-version popup and then leave the scene.
		failVersion = true;
		coreFSM.SendEvent("VersionFailure");
	}

	public void OnJoinRoomFailure()
	{
		Debug.Log("Join Room failure!");
		coreFSM.SendEvent("JoinRoomFailure");
	}

	public void OnJoinRoomSuccessful()
	{
		Debug.Log("Join Room successful!");
		coreFSM.SendEvent("JoinRoomSuccessful");

		// Start refreshing room, kick off periodic job
		refreshFSM.SendEvent("Start");
		refreshRoomUserFSM.SendEvent("Start");
		
		clientSimulatedParticleFeedbackFSM.SendEvent("Start");
	}

	public void OnTakeRewardFailure()
	{
		Debug.Log("Take Reward failure!");
		coreFSM.SendEvent("failure");		
	}

	public void OnTakeRewardSuccessful()
	{
		Debug.Log("Take reward successful!");
		// OnTakeRewardSuccessful and OnLocalNicknameDone send the same "successful" event, so what
		// it triggers depends on the state coreFSM is in when it arrives.
		coreFSM.SendEvent("successful");
	}
	
	public void OnLocalNicknameDone()
	{
		Debug.Log("Local nickname procedure completed.");
		coreFSM.SendEvent("successful");
	}
	
	public void DoStart()
	{
		coreFSM.SendEvent("Start");
	}
	
	public bool HasLocalNicknameAlready()
	{
		return PlayerPrefs.HasKey("MP_NICKNAME");
	}
	
	public bool IsReturningFromQuest()
	{
		// A stored MP_FINISH_QUEST key marks a pending kill count; FinishRoomReturnAction deletes
		// it once the count is queued.
		return PlayerPrefs.HasKey("MP_FINISH_QUEST");
	}
	
	public void DoLocalNickname()
	{
		localNicknameFSM.SendEvent("Start");
	}
	
	/// <summary>
	/// The username is recomputed before every login because, with DEV_NICKNAME_IS_USERNAME on, it
	/// follows the nickname field, which may have changed since Awake.
	/// </summary>
	public void DoLogin()
	{
		SetUsername(); // it\'s \"security by obscurity.\", loop request a thousand time network still will not hack you. but it\'s good enough
		loginFSM.SendEvent("Start");
	}

	public void DoBtnTakeReward()
	{
		// The click is queued rather than sent so that it lands when coreFSM next reaches IDLE
		// instead of interrupting a running step.
		QueueAction(delegate() {
			coreFSM.SendEvent("TakeReward");
		});
	}

	public void DoTakeReward()
	{
		rewardFSM.SendEvent("Start");
	}

	public void FinishTakeReward()
	{
		// Amount written by ShowRewardPopup; with no stored value the popup shows "+ $0" and no
		// coins are added.
		int getRewardAmount = PlayerPrefs.GetInt("MP_REWARD_AMOUNT", 0);
		popup.ShowUp();
		popup.text.text = "+ $" + getRewardAmount;
		PlayingDataManager.Instance.AddCoin(getRewardAmount);
	}
	
	public void DoPopup(int messageID)
	{
		// The int comes from FSM callers and is cast to LOCALISE_MESSAGE_TYPE, so it must be a
		// valid member value.
		popup.text.text = QuestLocaliser.GetLocaliseMessage((LOCALISE_MESSAGE_TYPE)messageID);
		popup.ShowUp();
	}
	
	public void DoPopupAskForLocalNickname()
	{
		// The integer form of Random.Range excludes the upper bound, so the suggested default runs
		// from Player1 to Player99999.
		pnlEnterProfileName.input.text = "Player" + UnityEngine.Random.Range(1, 100000);
		pnlEnterProfileName.ShowUp();
	}
	
	public bool IsPopupOpen()
	{
		return popup.gameObject.activeSelf;
	}
	
	public void ShowLoading()
	{
		loading.ShowUp();
	}
	
	public void CloseLoading()
	{
		loading.Close();
	}
	
	public void ShowRoom()
	{
		pnlRoom.gameObject.SetActive(true);
	}
	
	public void CloseRoom()
	{
		pnlRoom.gameObject.SetActive(false);
	}
	
	public void ShowQuestSelect()
	{
		pnlSelectQuest.gameObject.SetActive(true);
	}
	
	public void CloseQuestSelect()
	{
		pnlSelectQuest.gameObject.SetActive(false);
	}
		
	public void SetDebugText(string text)
	{
	}


	public void DoJoinRoom()
	{
		joinRoomFSM.SendEvent("Start");
	}

	public void LogError(string msg)
	{
		Debug.LogError(msg);
	}
	
	public static QuestManager Instance
	{
		get
		{
			return instance_;
		}
	}

	/// <summary>
	/// Cuts the local joined-player list to its first maxPlayer entries; for example 5 joined with
	/// maxPlayer 4 keeps the first four. Nothing is sent to the server here.
	/// </summary>
	public void TrimQuestObject()
	{
		if(quest.ContainsKey("playersJoinedPO") &&
		   quest.ContainsKey("maxPlayer"))
		{
			List<ParseUser> playerJoined = new List<ParseUser>(quest.Get<IList<ParseUser>>("playersJoinedPO"));
			int maxPlayer = quest.Get<int>("maxPlayer");
			if(playerJoined.Count > maxPlayer)
			{
				quest["playersJoinedPO"] = playerJoined.GetRange(0, maxPlayer);
			}
		}
	}

	public void SetQuestObject(Parse.ParseObject obj)
	{
		quest = obj;
		// Every assignment of the main quest object goes through the trim, including the swap in
		// Update.
		TrimQuestObject();
	}
	
	public Parse.ParseObject GetQuestObject()
	{
		return quest;
	}
	
	public void SetQuestObjectClone(Parse.ParseObject obj)
	{
		questClone = obj;
	}
	
	public Parse.ParseObject GetQuestObjectClone()
	{
		return questClone;
	}
	
	public void SetRoomPlayerLastSeenClone(IEnumerable<ParseObject> obj)
	{
		roomPlayersLastSeenClone = obj;
	}
	
	public IEnumerable<ParseObject> GetRoomPlayerLastSeenClone()
	{
		return roomPlayersLastSeenClone;
	}
	
	public void SetRoomPlayerLastSeen(IEnumerable<ParseObject> obj)
	{
		roomPlayersLastSeen = obj;
	}
	
	public IEnumerable<ParseObject> GetRoomPlayerLastSeen()
	{
		return roomPlayersLastSeen;
	}

	/// <summary>
	/// Called from Awake and again from LeaveRoom. Replacing the queues drops any events or actions
	/// still pending from the room being left.
	/// </summary>
	private void Init()
	{
		eventQueue = new Queue<ParseDoneEvent>();
		actionQueue = new Queue<Action>();
		userIDToNickname = new Dictionary<string, string>();
		userIDToLastSeen = new Dictionary<string, DateTime>();
		playerToTotalZombieKilled = new Dictionary<string, int>();
		messageListManager.Clear(); // Then refresh on each room

		// making nickname the same across scene (restarting quest re-enter the room, etc)
		if(PlayerPrefs.HasKey("MP_NICKNAME"))
		{
			// Restores the nickname field from PlayerPrefs so it stays the same across scene
			// loads.
			txtNickname.text = PlayerPrefs.GetString("MP_NICKNAME");
		}

		guiOldKillScore = 0;
		guiOldCurrentReward = 0;
	}

	private void SetUsername()
	{
		// The DEV flags pick the login name: a fresh GUID each time, otherwise the device
		// identifier.
		if(MultiplayerConst.Get.DEV_USE_NEW_ID_EACH_TIME)
		{
			DEFAULT_LOGIN_USERNAME = System.Guid.NewGuid().ToString();
		}
		else
		{
			DEFAULT_LOGIN_USERNAME = SystemInfo.deviceUniqueIdentifier;
		}

		if(MultiplayerConst.Get.DEV_NICKNAME_IS_USERNAME)
		{
			// in case the local nickname is not yet generated
			DEFAULT_LOGIN_USERNAME = txtNickname.text == string.Empty ? SystemInfo.deviceUniqueIdentifier : txtNickname.text;	
		}
	}
	
	void Awake()
	{
		// Set in Awake so Instance is already valid when other components run their Start.
		instance_ = this;
		Init();
		gotoScene = GetComponent<GotoScene>();

		SetUsername();
		
		DEFAULT_LOGIN_PASSWORD = SystemInfo.deviceUniqueIdentifier; // it\'s \"security by obscurity.\", loop request a thousand time network still will not hack you. but it\'s good enough

		guidHistory	= new Stack<string>();
		guidFailed  = new Stack<string>();
		userIDToNickname  		= new Dictionary<string, string>();
		userIDToLastSeen		= new Dictionary<string, DateTime>();
		userIDToIsOnline		= new Dictionary<string, bool>();
		playerToTotalZombieKilled = new Dictionary<string, int>();
		listPlayerItemData		= new List<PlayerListItemData>();

		string username = txtUsername.text == string.Empty ? 
							SystemInfo.deviceUniqueIdentifier : txtUsername.text;
							
		string password = txtUsername.text == string.Empty ? 
							SystemInfo.deviceUniqueIdentifier : txtUsername.text;
							
		ParseUser user = new ParseUser
		{
			Username = username,
			Password = password
		};
		
		// The nickname field is empty when no nickname has been stored yet.
		txtNickname.text = PlayerPrefs.GetString("MP_NICKNAME", string.Empty);
	}
	
	public void OnMessage(Dictionary<string, object> message)
	{
		// Payloads without a "message" key are ignored. This method only sets flags and
		// timestamps; Update turns the flags into FSM events.
		if(!message.ContainsKey("message"))
		{
			return;
		}
		
		if(message["message"].ToString() == "REFRESH")
		{
			Debug.Log("Pubnub said refresh!");
			needRefreshRoom = true;
			needRefreshRoomUser = true;
		}
		
		if(message["message"].ToString() == "ONLINE" && message.ContainsKey("username"))
		{
			// The key is the sender's user ObjectId, as published by PubnubBroadcastAlive. The
			// stored time then overrides the server's lastSeen for that player in
			// RefreshRoomUserGUI.
			userIDToLastSeen[message["username"].ToString()] = DateTime.UtcNow;
			needRefreshRoom = true;
		}
	}

	public void testFunc()
	{
		List<ParseObject> ps = new List<ParseObject>();
		ps.Add(ParseUser.CurrentUser);
	}

	public void DoOpenFeedbackPanel()
	{
		popupFeedback.ShowUp();
	}

	// Kickstart required event for leaving game and return to room (including tracking quest id, go back room, and kill zombies)
	private void ReturnToRoomIfNeeded()
	{
		if(PlayerPrefs.HasKey("MP_FINISH_QUEST"))
		{
			// Then wait until user is ready to be refreshed into right room,
			// and perform the action, killing zombie and save on the server.
			needToCommitReturnToRoomAction = true;
			// The flag is consumed on the next Update, which queues the kill count; DoStart begins
			// the core flow that leads back into the room.
			DoStart();
		}
	}

	// Used as a trigger of published message, which other client will receive an event
	// (not client self, there is a specific check for self identification).
	public void PubnubBroadcastRefresh()
	{
		// Carries only "REFRESH"; receivers react in OnMessage by scheduling both a room refresh
		// and a user refresh.
		PubnubManager.Instance.Publish(new Dictionary<string, object>
		{
			{"message",  "REFRESH"}
		});
	}

	// Let other client know if we are alive, or just left the game.
	public void PubnubBroadcastAlive()
	{
		// Without a logged-in user there is no ObjectId to announce. Publish exceptions are logged
		// and not rethrown.
		if(ParseUser.CurrentUser == null)
		{
			return;
		}

		try
		{
			PubnubManager.Instance.Publish(new Dictionary<string, object>
			{
				{"message",	   "ONLINE"},
				{"username",  ParseUser.CurrentUser.ObjectId}
			});
		}
		catch(Exception e)
		{
			Debug.LogError("Exception while publishing... " + e.Message);
		}
	}
	
	// Use this for initialization
	void Start () 
	{
   		if(!PlayerPrefs.HasKey("MP_ACCEPTED_ALPHA_DISCLAIMER"))
		{
			// The disclaimer counts as accepted when Update sees this popup closed.
			popupDisclaimer.ShowUp();
			isShowingDisclaimer = true;
		}
		
		// The lobby channel is used until RegisterPubnub switches to the joined quest's ObjectId.
		PubnubManager.Instance.Channal = "Lobby";
		PubnubManager.Instance.OnDisconnected += OnDisconnected;
		
		ReturnToRoomIfNeeded();
	}
	
	public void DisableAllBackend()
	{
		// Only these five FSMs are reinitialized; rewardFSM, disconnectFSM, localNicknameFSM and
		// the particle FSM keep their current state.
		PubnubManager.Instance.OnMessage -= OnMessage;
		PubnubManager.Instance.OnDisconnected -= OnDisconnected;
		coreFSM.Fsm.Reinitialize();
		joinRoomFSM.Fsm.Reinitialize();
		refreshFSM.Fsm.Reinitialize();
		refreshRoomUserFSM.Fsm.Reinitialize();
		loginFSM.Fsm.Reinitialize();
	}
	
	private void LeaveRoom()
	{
		// Let current routine result go naturally, then leave room.
		pnlRoom.gameObject.SetActive(false);
		// The room panel is hidden and quest selection shown before the backend is stopped.
		pnlSelectQuest.gameObject.SetActive(true);
		
		// NOTE: By default event fsm will override the state machine into IDLE, so there shouldn\'t be worried about GUI animation locked problem.
		// For example: popup dialog is popped and skip logic, then event got overriden.
		DisableAllBackend();
		
		// The reward count-up feedback is hidden so it does not stay visible after leaving the
		// room.
		rewardFeedbackRoot.gameObject.SetActive(false);
		// Init runs last, after the FSMs are stopped, so the fresh queues and maps are not filled
		// by the room just left.
		Init();
	}

	public void DoLeaveRoom()
	{
		LeaveRoom();
	}
	
	void OnDestroy() 
	{
		// Publishing REFRESH on destroy makes the other clients in the channel reload the room.
		PubnubBroadcastRefresh();
		PubnubManager.Instance.OnMessage -= OnMessage;
		// Start and RegisterPubnub each add it once.
		PubnubManager.Instance.OnDisconnected -= OnDisconnected;
		PubnubManager.Instance.OnDisconnected -= OnDisconnected;
	}

	private void FinishRoomReturnAction()
	{
		// The kill count is copied into a local before its key is deleted, and the queued delegate
		// captures that copy, so the kills are applied once coreFSM is IDLE.
		if(PlayerPrefs.HasKey("MP_FINISH_QUEST"))
		{
			// Take zombie kill count first, we still need it.
			if(PlayerPrefs.HasKey("MP_ZOMBIES_KILLED"))
			{
				int zombiesKilled = PlayerPrefs.GetInt("MP_ZOMBIES_KILLED");
				QueueAction(delegate() {
					DoKillZombies(zombiesKilled);
				});
			}
			
			PlayerPrefs.DeleteKey("MP_FINISH_QUEST");
			PlayerPrefs.DeleteKey("MP_ZOMBIES_KILLED");
		}
	}
	
	private static string zombieKillMessagePrefix;
	/// <summary>
	/// The localized prefix is fetched once and cached in a static field. The result is the
	/// nickname, a gold line "prefix N", the time in 12-hour form with AM/PM at size 20, and a
	/// blank line.
	/// </summary>
	private string GetKillZombieMessage(string nickname, int zombieKilled, DateTime time)
	{
		if(zombieKillMessagePrefix == null)
		{
			zombieKillMessagePrefix = 
				QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.ZOMBIES_KILLED);
		}	

		return string.Empty + nickname +
		"\n" + "<color=#D6B763FF>" + zombieKillMessagePrefix + " " + zombieKilled + "</color>" + "\n" +
		"<size=20>" + time.ToString("dd MMM yyyy, hh:mm:ss tt") + "</size>" +
		"\n\n";
	}

	public void DoGoAndKillZombies()
	{
		// The target scene name is stored under levelNeedToLoad, then the scene named "Loading" is
		// opened.
		PlayerPrefs.SetString("levelNeedToLoad", "SceneLevel_DefenceTwoPointWithLight");
		Application.LoadLevel("Loading");
	}
	
	public void DoKillZombies(int zombieKilled = -1)
	{
		// Zero or negative counts, including the default -1, do nothing at all.
		if(zombieKilled <= 0)
		{
			return;
		}
	
		string message = GetKillZombieMessage(ParseUser.CurrentUser.Get<string>("nickname"),
			zombieKilled, DateTime.UtcNow);
		messageListManager.Add(message, fromTop: true);
		
		int zombiesTotal = -1;
		
		if(quest.ContainsKey("zombiesTotal"))
		{
			zombiesTotal = quest.Get<int>("zombiesTotal");
		}

		// The prediction uses the local counter, not the server value. For example, total 100, 40
		// left and 5 killed gives 35 left, 65 killed, a slider at 0.65 and text "prefix 65/100".
		clientZombiesLeft -= zombieKilled;
			
		int zombiesKilledLocalCount = zombiesTotal - clientZombiesLeft;
		sliderProgress.value = (((float) zombiesKilledLocalCount) / ((float) zombiesTotal));
		txtProgress.text = QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.ZOMBIES_KILLED_BIG) + " " +
			zombiesKilledLocalCount + "/" + zombiesTotal;

		// KillZombies only changes the local quest object; the server save happens through the
		// queued SaveRoom event once coreFSM is IDLE.
		KillZombies(zombieKilled, message);

		QueueAction(delegate() {
			coreFSM.SendEvent("SaveRoom");
		});
		
		// The particle FSM receives the count before it is stimulated; while it is not IDLE,
		// Update holds back both clone swaps.
		clientSimulatedParticleFeedbackFSM.FsmVariables.GetFsmInt("zombieKillCount").Value = zombieKilled;
		clientSimulatedParticleFeedbackFSM.SendEvent("Stimulate");
	}
	
	public bool IsDoingClientSimulation()
	{
		return clientSimulatedParticleFeedbackFSM.ActiveStateName != "IDLE";
	}
	
	/// <summary>
	/// Adds the new kills to the player's last computed total and updates the kill and reward
	/// labels, animating when either goes up. It does nothing if the current player is not in
	/// playerToTotalZombieKilled.
	/// </summary>
	public void DoClientSimulationForKillZombieAfterSaving(int zombieKilled)
	{
		if(playerToTotalZombieKilled.ContainsKey(ParseUser.CurrentUser.ObjectId))
		{
			int killScore = playerToTotalZombieKilled[ParseUser.CurrentUser.ObjectId] + zombieKilled;
			bool needAnimate = false;
		
			if(UpdateAndAnimateKillScore(killScore))
			{
				needAnimate = true;
			}
			
			if(UpdateAndAnimateCurrentReward(killScore))
			{
				needAnimate = true;
			}

			if(needAnimate)
			{
				AnimateKillScoreAndCurrentReward();
			}
		}
	}
	
	private IEnumerator TogglePistol(string newMessage)
	{
		// If the current user holds the pistol it is released; otherwise the current user takes
		// it.
		if(quest.ContainsKey("pistolTakenBy") && 
		   quest.Get<ParseUser>("pistolTakenBy") != null && 
		   quest.Get<ParseUser>("pistolTakenBy").ObjectId == ParseUser.CurrentUser.ObjectId)
		{
			quest.Remove("pistolTakenBy");
		}
		else
		{		
			quest["pistolTakenBy"] = ParseUser.CurrentUser;
		}
	
	 	IList<string> messages = new List<string>();
		
		if(quest.ContainsKey("messageLog"))
		{
			messages = 
				quest.Get<IList<string>>("messageLog");
		}
		
		messages.Add(newMessage);
		
		quest["messageLog"] = messages;
			
		// Hash chaining: EXPECTED_HASH becomes the previous NEW_HASH when one is present and
		// non-empty, otherwise the server's HASH. A new GUID is then written as NEW_HASH.
		if(quest.ContainsKey("EXPECTED_HASH") &&
			quest.Get<string>("EXPECTED_HASH") != string.Empty)
		{
			quest["EXPECTED_HASH"] = quest.Get<string>("NEW_HASH");
		}
		else
		{
			quest["EXPECTED_HASH"] = quest["HASH"];
		}

		string hash = Guid.NewGuid().ToString();
		guidHistory.Push(hash);
		Debug.Log("Guid History - Add " + hash);
			
		quest["NEW_HASH"] = hash;
		
		Debug.Log("Saving - Expected Ver." + quest["EXPECTED_HASH"]);
		// The continuations run on task threads. The fetch runs whether or not the save faulted,
		// and Unwrap flattens the nested fetch task so its outcome reaches the second
		// continuation.
		quest.SaveAsync().ContinueWith((t) =>
		{
			if(t.IsFaulted)
			{
				Debug.LogError("Unable to save");	
				guidFailed.Push(hash);
			}
			else
			{
				Debug.Log("Saved");
			}

			return quest.FetchAsync();
		}).Unwrap().ContinueWith((t) =>
		{
			if(t.IsFaulted)
			{
				Debug.LogError("Unable to load");
			}
			else
			{
				Debug.Log("Loaded - Ver." + quest.Get<string>("HASH"));
			}
		});
		// All the work happens before the first yield, so starting this as a coroutine completes
		// in a single step.
		yield break;
	}
	
	public void KillZombies(int zombieKilled, string newMessage)
	{
		// Unlike TogglePistol, this only edits the local object and leaves EXPECTED_HASH
		// untouched; the caller is responsible for saving.
		int zombiesLeft = -1;
		IList<string> messages = new List<string>();
		
		if(quest.ContainsKey("zombiesLeft"))
		{
			zombiesLeft = quest.Get<int>("zombiesLeft");
		}
		
		if(quest.ContainsKey("messageLog"))
		{
			messages = 
				quest.Get<IList<string>>("messageLog");
		}
		
		// Parse's Increment is applied on the server, so kills saved by several clients add up
		// instead of overwriting each other.
		quest.Increment("zombiesLeft", -zombieKilled);
			
		ParseObject killPO = new ParseObject(MultiplayerConst.Get.ROOM_MESSAGE_TABLE);
		killPO["userID"] = ParseUser.CurrentUser.ObjectId;
		killPO["messageType"] = (int) MessageType.KILLED_ZOMBIE;
		killPO["zombieKilled"] = zombieKilled; // zombieLeft is the final value

		messages.Add(newMessage);
		// The text goes into messageLog and the structured killPO into messageLogPO.
		// CalculatePlayersZombiesKilled reads the latter for rankings and the message list.
		quest.AddRangeToList<string>("messageLog", new string[] { newMessage });
			
		string hash = Guid.NewGuid().ToString();
		guidHistory.Push(hash);
		Debug.Log("Guid History - Add " + hash);

		quest["NEW_HASH"] = hash;
		
		DateTime currentTime = DateTime.UtcNow;
		killPO["dateTime"] = currentTime; 
		quest.AddRangeToList<ParseObject>("messageLogPO", new ParseObject[] { killPO });
	}
	
	public void JoinQuest(string instanceUri)
	{
		// A pointer is built from the ObjectId alone, without fetching it; the join FSM resolves
		// the room from the user's active-instance field.
		ParseObject instance = new ParseObject(MultiplayerConst.Get.QUEST_1_USER_TABLE);
		instance.ObjectId = instanceUri;
		ParseUser.CurrentUser[MultiplayerConst.Get.QUEST_1_CURRENT_ACTIVE_INSTANCE] = instance;
		DoJoinRoom();
	}
	
	public void PrintQuestHash(string place)
	{
		// Logs the object's hash code, which shows whether the reference changed after a clone
		// swap.
		Debug.Log(place + ": " + quest.GetHashCode());
	}
	
	public void PrintQuestCloneHash(string place)
	{
		Debug.Log(place + " (backbuffer): " + questClone.GetHashCode());
	}

	/// <summary>
	/// Recomputes kill totals and joined nicknames first, then overlays nicknames and online state
	/// from the last-seen records. Records missing lastSeen or playerID are skipped.
	/// </summary>
	public void RefreshRoomUserGUI()
	{
		CalculatePlayersZombiesKilled();
	
		// by default, every time lastseen gui gets refreshed means conceptually means \"self is active and alive\".
		// however take precaution that there might be delay time if heavy traffic somewhere
		userIDToLastSeen[ParseUser.CurrentUser.ObjectId] = DateTime.UtcNow;

		int zombiesLeft  = -1;
		int zombiesTotal = -1;
		
		if(quest.ContainsKey("zombiesLeft"))
		{
			zombiesLeft = quest.Get<int>("zombiesLeft");
		}

		if(quest.ContainsKey("zombiesTotal"))
		{
			zombiesTotal = quest.Get<int>("zombiesTotal");
		}

		
		int zombiesKilled = zombiesTotal - zombiesLeft;

		foreach(ParseObject po in roomPlayersLastSeen)
		{
			if(!po.ContainsKey("lastSeen") || 
				!po.ContainsKey("playerID"))
			{
				continue;	
			}

			string nickname = (po.ContainsKey("nickname") ? po.Get<string>("nickname") : "Player");			
			string playerID = po.Get<string>("playerID");
			DateTime lastSeen = 
				(userIDToLastSeen.ContainsKey(playerID) ? 
					userIDToLastSeen[playerID] : // if we know user is still active (event happens faster than refresh, it might be problematic, potentially)
					po.Get<DateTime>("lastSeen"));

			TimeSpan timeDifference = (DateTime.UtcNow - lastSeen);
			// For example, with ONLINE_INTERVAL 120, a player last seen 119 s ago is online and
			// one seen 121 s ago is not.
			bool isOnline			= (timeDifference.TotalSeconds < ONLINE_INTERVAL);
		
			// An empty playerID is not used as a dictionary key.
			if(playerID != string.Empty)
			{
				userIDToNickname[playerID] = nickname;
			}

			if(playerID != string.Empty)
			{
				userIDToIsOnline[playerID] = isOnline;
			}
		}
	}
	
	/// <summary>
	/// Rank is 1-based. For example, with {500, 300, 100} rank 2 gets 300 and rank 4 gets 0.
	/// </summary>
	private int ComputeRankReward(int rank)
	{
		return (rank <= rankToRewardGiven.Length ? rankToRewardGiven[rank - 1] : 0);
	}
	
	/// <summary>
	/// For example, 12 kills with a multiplier of 10 gives 120.
	/// </summary>
	private int ComputeZombieKillReward(int killScore)
	{
		return killScore * multiplayerSettings.KILL_REWARD_MULTIPLIER;
	}

	/// <summary>
	/// Builds the finish popup and stores the reward in MP_REWARD_AMOUNT for FinishTakeReward. On a
	/// win the reward is the kill reward plus the rank bonus; on a loss it is the flat
	/// LOSE_DEFAULT_REWARD.
	/// </summary>
	private void ShowRewardPopup()
	{
		int zombiesLeft  = -1;
		int zombiesTotal = -1;

		popupReward.text.text = string.Empty;
		popupReward.text.text += "<size=100>" + QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.FINISH) + "</size>\n";
		if(quest.ContainsKey("win"))
		{
			popupReward.text.text += "<color=green>" + QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.SUCCESS) + "</color>" + "\n\n";
		}
		if(quest.ContainsKey("lose"))
		{
			popupReward.text.text += "<color=red>" + QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.LOSE) + "</color>" + "\n\n";
		}

		bool isWin = quest.ContainsKey("win");
		if(quest.ContainsKey("zombiesLeft"))
		{
			zombiesLeft = quest.Get<int>("zombiesLeft");
		}

		if(quest.ContainsKey("zombiesTotal"))
		{
			zombiesTotal = quest.Get<int>("zombiesTotal");
		}
		
		int zombiesKilled = zombiesTotal - zombiesLeft;
		
		CalculatePlayersZombiesKilled();

		// @Duplicate, with some modification in final aggregation
		List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>(playerToTotalZombieKilled);
	    // Sorts by kills, highest first. List.Sort is not stable, so tied players can swap places
	    // between refreshes.
	    list.Sort(delegate(KeyValuePair<string, int> lhs, KeyValuePair<string, int> rhs) 
			{ return rhs.Value.CompareTo(lhs.Value); });
		
		string clientList		= string.Empty;
		int rank 				= 1;
		int myFinalKillScore	= 0;
		float myContribution	= 0f;
		foreach(KeyValuePair<string, int> kv in list)
		{	
			string id 		 = kv.Key;
			string name 	 = (userIDToNickname.ContainsKey(id) ? userIDToNickname[id] : "Player");
			int myTotalKills = kv.Value;
			// Contribution is the player's share of all zombies killed; for example 30 of 120
			// gives 25.0%.
			float myPercent  = myTotalKills > 0 ? (((float) myTotalKills) / ((float) zombiesKilled) * 100.0f) : 0f;
							
			clientList += 
				"Rank:" + rank + 
				" Name:" + name + 
				" Kills:" + kv.Value +
				" Contributes:" + myPercent.ToString("0.0") + "%\n";
			
			if(id == ParseUser.CurrentUser.ObjectId)
			{
				myFinalKillScore = kv.Value;
				myContribution   = myPercent;
				// The loop stops at the current player, so rank ends up as their position. If they
				// are absent, rank ends at the list count plus one and the kill score stays 0.
				break;
			}

			rank++;
		}
		

		int rewardForRank 	= 0;
		int rewardForKill 	= 0;

		int totalReward 	= 0; // could be \"won reward\" or \"lost consolidation reward\"
		
		rewardForKill = ComputeZombieKillReward(myFinalKillScore);
		
		if(isWin)
		{
			rewardForRank = ComputeRankReward(rank);
		}
		
		// The first three ranks get a star prefix.
		string rankString = (rank <= 3 ? "★" + rank : rank + "");
		
		popupReward.text.text += QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.REWARD_RANK) + " " + rankString + "\n";
		popupReward.text.text += QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.REWARD_KILL) + " " + myFinalKillScore + "\n";
		popupReward.text.text += QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.REWARD_CONTRIBUTES) + " " + myContribution.ToString("0.0") + "%" + "\n\n";

		if(isWin)
		{
			popupReward.text.text += QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.REWARD_REWARDS) + rewardForKill + " + " + rewardForRank;	
			totalReward = rewardForKill + rewardForRank;
		}
		else
		{
			popupReward.text.text += QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.REWARD_REWARDS) + LOSE_DEFAULT_REWARD;	
			totalReward = LOSE_DEFAULT_REWARD;
		}

		PlayerPrefs.SetInt("MP_REWARD_AMOUNT", totalReward);

		popupReward.ShowUp();
		
	}
	
	public void RefreshRoomWinLoseGUI()
	{
		// With neither flag set the quest is running and the action buttons stay usable. Win or
		// lose disables them and shows the reward popup, unless the current user's ID is already
		// in playersWhoTookReward.
		if(!quest.ContainsKey("win") && !quest.ContainsKey("lose"))
		{
			foreach(Button btn in btnActions)
			{
				btn.interactable = true;
				// NOTE: the actual reward take action is located on OnDisable event on the popup dialog
				// to see what I mean, look for \"OnDisable\" in PanelRewardCountOnDisable
			}
		}

		if(quest.ContainsKey("win"))
		{
			foreach(Button btn in btnActions)
			{
				btn.interactable = false;
				// NOTE: the actual reward take action is located on OnDisable event on the popup dialog
				// to see what I mean, look for \"OnDisable\" in PanelRewardCountOnDisable
			}
			
			if(quest.ContainsKey("playersWhoTookReward"))
			{
				IList<string> playersWhoTakenIDs = quest.Get<IList<string>>("playersWhoTookReward");
				if(!playersWhoTakenIDs.Contains(ParseUser.CurrentUser.ObjectId))
				{
					ShowRewardPopup();
				}
				else
				{
					
				}
			}
			else
			{
				ShowRewardPopup();
			}
		}
		
		if(quest.ContainsKey("lose"))
		{
			foreach(Button btn in btnActions)
			{
				btn.interactable = false;
			}
			
			if(quest.ContainsKey("playersWhoTookReward"))
			{
				IList<string> playersWhoTakenIDs = quest.Get<IList<string>>("playersWhoTookReward");
				if(!playersWhoTakenIDs.Contains(ParseUser.CurrentUser.ObjectId))
				{
					ShowRewardPopup();
				}
				else
				{
					
				}
			}
			else
			{
				ShowRewardPopup();
			}
		}
	}
	
	public void CalculatePlayersZombiesKilled()
	{
		// Totals are rebuilt from scratch on every call, so a refresh reflects only the current
		// quest object.
		playerToTotalZombieKilled.Clear();
		
		if(quest.ContainsKey("playersJoinedPO"))
		{
			IList<ParseUser> playersJoined = quest.Get<IList<ParseUser>>("playersJoinedPO");
			foreach(ParseUser po in playersJoined)
			{
				playerToTotalZombieKilled[po.ObjectId] = 0;
				userIDToNickname[po.ObjectId] = 
					(po.ContainsKey("nickname") ? po.Get<string>("nickname") : "Player");
			}
		}

		int zombiesLeft = -1;
		
		if(quest.ContainsKey("zombiesLeft"))
		{
			zombiesLeft = quest.Get<int>("zombiesLeft");
		}
		
		// Without messageLogPO the message list is left as it was and only the zero entries exist.
		if(!quest.ContainsKey("messageLogPO"))
		{
			return;
		}

		// clear all first
		messageListManager.Clear(); // Safe GUI update
		
		// Go through all messages and print, and count my kill
		List<ParseObject> messages = new List<ParseObject>(quest.Get<IList<ParseObject>>("messageLogPO"));
		// KillZombies appends to messageLogPO, so reversing puts the newest entry first while
		// messages are added at the bottom.
		messages.Reverse();
		foreach(ParseObject imprintedPO in messages)
		{
			if(imprintedPO == null)
			{
				continue;
			}
			
			string userID	 = imprintedPO.ContainsKey("userID") ? imprintedPO.Get<string>("userID") : string.Empty;
			string nickname  = userIDToNickname.ContainsKey(userID) ? userIDToNickname[userID] : "Player";
			int messageType  = imprintedPO.ContainsKey("messageType") ? imprintedPO.Get<int>("messageType") : (int) MessageType.INVALID_MESSAGE_TYPE;
			DateTime dateTime = (imprintedPO.ContainsKey("dateTime") ? imprintedPO.Get<DateTime>("dateTime") : DateTime.UtcNow);
				
			switch((MessageType) messageType)
			{
				case MessageType.KILLED_ZOMBIE:
					if(imprintedPO.ContainsKey("zombieKilled"))
					{
						int killedZombies = 
							imprintedPO.ContainsKey("zombieKilled") ? imprintedPO.Get<int>("zombieKilled") : -1;
						
						messageListManager.Add(GetKillZombieMessage(nickname, killedZombies, dateTime), fromTop: false);

						if(killedZombies != -1)
						{
							// Count in reward score for summary
							if(playerToTotalZombieKilled.ContainsKey(userID))
							{
								playerToTotalZombieKilled[userID] += killedZombies;
							}
							else
							{
								// Authors missing from playersJoinedPO still get their own entry,
								// so they appear in the ranking too.
								playerToTotalZombieKilled[userID] = killedZombies;
							}
						}
					}
					break;
				
				case MessageType.TOOK_PISTOL:
				case MessageType.INVALID_MESSAGE_TYPE:
				default:
					Debug.LogError("Invalid message type!");
					break;
			}
		}
	}
	
	
	/// <summary>
	/// Shows days:hours:minutes:seconds. For example, 1 h 2 min 5 s left shows 00:01:02:05, and
	/// with a 7200 s limit the slider is 3725/7200, about 0.52. Zero or less shows the out-of-time
	/// message.
	/// </summary>
	private void RefreshTimeLeftGUI(int TIME_LIMIT)
	{
		int days 	  = timeLeft.Days;
		int hours    = timeLeft.Hours;
		int minutes  = timeLeft.Minutes;
		int seconds  = timeLeft.Seconds;
		
		if(timeLeft.TotalSeconds <= 0)
		{
			txtTimeLimit.text = QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.OUT_OF_TIME);
		}
		else
		{
			txtTimeLimit.text = 
				string.Empty + 
				days.ToString("00") + ":" +
				hours.ToString("00") + ":" +
				minutes.ToString("00") + ":" +
				seconds.ToString("00") + string.Empty;
		}

		sliderTimeLimit.value = (float) (timeLeft.TotalSeconds / TIME_LIMIT);
	}
	
	/// <summary>
	/// The count-up plays only when the score rises from a non-zero old value. For example, old 0
	/// and new 5 sets the text directly, while old 5 and new 8 animates from 5 to 8 and returns
	/// true. With no component the text is always set directly.
	/// </summary>
	private bool UpdateAndAnimateKillScore(int killScore)
	{
		bool needAnimate = false;

		// specific check: the count score shall be only played when it is count upwards
		// not when user browse back and forth
		// hence we need to check about the \"old value\" vs \"new value\".
		if(txtKillScoreCountOnEnableComponent != null)
		{
			if(killScore > guiOldKillScore && guiOldKillScore != 0) // edge case
			{
				txtKillScoreCountOnEnableComponent.variableStart = guiOldKillScore;
				txtKillScoreCountOnEnableComponent.variableEnd 	 = killScore;
			
				guiOldKillScore = killScore;

				needAnimate = true;	
			}
		}
		
		// no animation needed, show text directly instead of letting animation run first
		if(!needAnimate)
		{
			txtKill.text = string.Empty + killScore; // show directly
			guiOldKillScore = killScore;
		}
		
		return needAnimate;
	}
	
	/// <summary>
	/// Same rule as UpdateAndAnimateKillScore, applied to the kill reward instead of the kill
	/// count.
	/// </summary>
	private bool UpdateAndAnimateCurrentReward(int killScore)
	{
		bool needAnimate = false;

		int rewardForKill = ComputeZombieKillReward(killScore);
		
		//@Duplicate @NOTE, refer kill count above, impl is the same
		if(txtCurrentRewardScoreCountOnEnableComponent != null)
		{
			if(rewardForKill > guiOldCurrentReward && guiOldCurrentReward != 0) // edge case
			{
				txtCurrentRewardScoreCountOnEnableComponent.variableStart = guiOldCurrentReward;
				txtCurrentRewardScoreCountOnEnableComponent.variableEnd 	 = rewardForKill;
			
				guiOldCurrentReward = rewardForKill;

				needAnimate = true;	
			}
		}
		
		// no animation needed, show text directly instead of letting animation run first
		if(!needAnimate)
		{
			txtCurrentReward.text = string.Empty + rewardForKill; // show directly
			guiOldCurrentReward = rewardForKill;
		}
		
		return needAnimate;
	}
	
	/// <summary>
	/// Rebuilds the progress bar, timer, ranking rows, rank outlines, reward labels and kill and
	/// reward counters from the current quest object.
	/// </summary>
	public void RefreshRoomGameplayGUI()
	{
		int zombiesLeft  			  = -1;
		int zombiesTotal 			  = -1;
		IList<string> imprintedMessages = new List<string>();
		IList<ParseObject> imprintedMessagesPO = new List<ParseObject>();
		int timeLimit 				  = -1;
		DateTime questStartTimeMark   = DateTime.UtcNow;
		DateTime questLastSaveMark    = DateTime.UtcNow;

		if(quest.ContainsKey("zombiesLeft"))
		{
			zombiesLeft = quest.Get<int>("zombiesLeft");
		}

		if(quest.ContainsKey("zombiesTotal"))
		{
			zombiesTotal = quest.Get<int>("zombiesTotal");
		}

		if(quest.ContainsKey("messageLog"))
		{
			imprintedMessages = quest.Get<IList<string>>("messageLog");
		}

		if(quest.ContainsKey("messageLogPO"))
		{
			imprintedMessagesPO = quest.Get<IList<ParseObject>>("messageLogPO");
		}

		if(quest.ContainsKey("questStartTimeMark"))
		{
			questStartTimeMark = quest.Get<DateTime>("questStartTimeMark");
		}

		if(quest.ContainsKey("questLastSaveMark"))
		{
			questLastSaveMark = quest.Get<DateTime>("questLastSaveMark");
		}

		if(quest.ContainsKey("questTimeLimit"))
		{
			timeLimit = quest.Get<int>("questTimeLimit");
		}

		if(timeLimit != -1)
		{
			// Time left is the limit minus the span between quest start and last save, not the
			// current time. For example, a 3600 s limit saved 600 s after start leaves 3000 s;
			// DoClientSimulation ticks it down between refreshes.
			TimeSpan timeDifference  = questLastSaveMark - questStartTimeMark;
			timeLeft  = new TimeSpan(0, 0, timeLimit) - timeDifference;

			RefreshTimeLeftGUI(timeLimit);
			sliderTimeLimit.gameObject.SetActive(true);
			txtTimeLimit.gameObject.SetActive(true);
		}
		else
		{
			sliderTimeLimit.gameObject.SetActive(false);
			txtTimeLimit.gameObject.SetActive(false);
		}
		
	
		// The server value resets the local prediction that DoKillZombies decrements.
		clientZombiesLeft = zombiesLeft; // set for predictive simulation
		
		int zombiesKilled = zombiesTotal - zombiesLeft;
		
		sliderProgress.value = (((float) zombiesKilled) / ((float) zombiesTotal));
		txtProgress.text = QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.ZOMBIES_KILLED_BIG) + zombiesKilled + "/" + zombiesTotal;

		CalculatePlayersZombiesKilled();

		listPlayerItemData.Clear();
		List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>(playerToTotalZombieKilled);
	    list.Sort(delegate(KeyValuePair<string, int> lhs, KeyValuePair<string, int> rhs) 
			{ return rhs.Value.CompareTo(lhs.Value); });
		
		int rank 				= 1;
		int myFinalKillScore	= 0;
		float myContribution	= 0f;
		// If the current player is not in the list, they are shown as one place past the last
		// entry.
		int rankCount			= list.Count + 1;
		foreach(KeyValuePair<string, int> kv in list)
		{	
			string id 		 = kv.Key;
			string name 	 = (userIDToNickname.ContainsKey(id) ? userIDToNickname[id] : "Player");
			int myTotalKills = kv.Value;
			float myPercent  = myTotalKills > 0 ? (((float) myTotalKills) / ((float) zombiesKilled) * 100.0f) : 0f;
			
			string tempName = name;
			string tempRank = (rank <= 3 ? "★" + rank + "" : rank + "");
			string tempStat = myTotalKills.ToString();
			string tempContribute = myPercent.ToString("0.0") + "%";
			
			// The current player's row is tinted cyan in every column.
			if(id == ParseUser.CurrentUser.ObjectId)
			{
				tempName = "<color=cyan>" + tempName + "</color>";
				tempRank = "<color=cyan>" + tempRank + "</color>";
				tempStat = "<color=cyan>" + tempStat + "</color>";
				tempContribute = "<color=cyan>" + tempContribute + "</color>";
			}
			
			listPlayerItemData.Add(new PlayerListItemData(tempRank, tempName, tempStat, tempContribute));
			
			if(id == ParseUser.CurrentUser.ObjectId)
			{
				myFinalKillScore = kv.Value;
				myContribution   = myPercent;
				rankCount		 = rank;
			}

			rank++;
		}

		txtRank.text = string.Empty + rankCount;
		if(rankCount <= 3)
		{
			txtRank.text = "★" + txtRank.text;
		}
		txtContribution.text = string.Empty + myContribution.ToString("0.0") + "%";

		// Only ranks 1 to 3 highlight an outline; any other rank resets all three to the default
		// colour.
		switch(rankCount)
		{
			case 1:
				rank1Outline.effectColor = rankLabelOutlineColor;
				rank2Outline.effectColor = rankLabelDefaultColor;
				rank3Outline.effectColor = rankLabelDefaultColor;
				break;
		
			case 2:
				rank1Outline.effectColor = rankLabelDefaultColor;
				rank2Outline.effectColor = rankLabelOutlineColor;
				rank3Outline.effectColor = rankLabelDefaultColor;
				break;
		
			case 3:
				rank1Outline.effectColor = rankLabelDefaultColor;
				rank2Outline.effectColor = rankLabelDefaultColor;
				rank3Outline.effectColor = rankLabelOutlineColor;
				break;
			
			default:
				rank1Outline.effectColor = rankLabelDefaultColor;
				rank2Outline.effectColor = rankLabelDefaultColor;
				rank3Outline.effectColor = rankLabelDefaultColor;
				break;
		}
		

		txtRank1Reward.text = rankToRewardGiven[0].ToString();
		txtRank2Reward.text = rankToRewardGiven[1].ToString();
		txtRank3Reward.text = rankToRewardGiven[2].ToString();
		
		//--NOTE: refer function for notes and details
		bool needAnimate = false;
		
		if(UpdateAndAnimateKillScore(myFinalKillScore))
		{
			needAnimate = true;
		}
		
		if(UpdateAndAnimateCurrentReward(myFinalKillScore))
		{
			needAnimate = true;
		}

		if(needAnimate)
		{
			AnimateKillScoreAndCurrentReward();
		}
		//--NOTE

		playerListManager.Clear();
		foreach(PlayerListItemData item in listPlayerItemData)
		{
			playerListManager.Add(item.Rank, item.Name, item.Stat, item.Contributes);
		}
	}
	
	private void AnimateKillScoreAndCurrentReward()	
	{
		// Switching the root off and on again makes the OnEnable count-up components replay even
		// if it was already active.
		rewardFeedbackRoot.gameObject.SetActive(false); // reset all
		rewardFeedbackRoot.gameObject.SetActive(true);
	}

	
	public void RegisterPubnub()
	{
		// Needs quest to be set, because the channel becomes the quest's ObjectId, so only clients
		// in the same room exchange messages.
		PubnubManager.Instance.OnMessage += OnMessage;
		PubnubManager.Instance.OnDisconnected += OnDisconnected;
		PubnubManager.Instance.Channal = quest.ObjectId;
	}

	public void ExitToMainMenu()
	{
		gotoScene.Go();
	}

	private void OnDisconnected()
	{
		// Only a flag is set for the network event itself; Update sends "Disconnected" to
		// disconnectFSM on the next frame.
		needDisconnect = true;
		Debug.LogError("Disconnected from internet.");
		DisableAllBackend();
	}

	public void SaveLocalNicknameIfChangeDirectlyWithoutPrompt()
	{
		// A changed, non-empty field is saved; an empty field removes the stored nickname, so the
		// prompt can be shown again.
		if(txtNickname.text != string.Empty &&
			txtNickname.text != PlayerPrefs.GetString("MP_NICKNAME", string.Empty))
		{
			PlayerPrefs.SetString("MP_NICKNAME", txtNickname.text);
		}

		if(txtNickname.text == string.Empty)
		{
			if(PlayerPrefs.HasKey("MP_NICKNAME"))
			{
				PlayerPrefs.DeleteKey("MP_NICKNAME");
			}
		}
	}

	private void SetLocalNickname(string nickname)
	{
		PlayerPrefs.SetString("MP_NICKNAME", nickname);
		txtNickname.text = nickname;
		// Saves and shows the nickname, then lets localNicknameFSM continue past its prompt.
		localNicknameFSM.SendEvent("ACCEPTED_NICKNAME");
	}

	private void SubmitFeedback(string feedback)
	{
		// Null or empty feedback is ignored. The save is not awaited, so failures are not
		// reported.
		if(feedback == null ||
			feedback == string.Empty)
		{
			return;
		}
		
		ParseObject po = new ParseObject(MultiplayerConst.Get.FEEDBACK_TABLE);
		po["feedback"] = feedback;
		po.SaveAsync();
	}

	public void DoClientSimulation()
	{
		int timeLimit = -1;

		if(quest.ContainsKey("questTimeLimit"))
		{
			timeLimit = quest.Get<int>("questTimeLimit");
		}

		// Strategy really depends on time frame, hence we need to use
		// game time passed instead of just doing \"+= dt\".
		timeLeft -= TimeSpan.FromSeconds(Time.deltaTime);

		RefreshTimeLeftGUI(timeLimit);
	}
	
	void Update () 
	{
		// One backend event is handled per frame; the rest wait for later frames.
		lock(eventQueue)
		{
			if(eventQueue.Count > 0)
			{
				OnParseDone(eventQueue.Dequeue());
			}
		}
		
		// Queued actions run only between coreFSM steps, one per frame.
		if(coreFSM.ActiveStateName == "IDLE" && 
			actionQueue.Count > 0)
		{
			actionQueue.Dequeue().Invoke();
		}
		
		if(refreshFSM.ActiveStateName == "IDLE" && 
			needRefreshRoom == true)
		{
			needRefreshRoom = false;
			refreshFSM.SendEvent("RefreshRoom");
		}
			
		if(refreshRoomUserFSM.ActiveStateName == "IDLE" && 
			needRefreshRoomUser == true)
		{
			needRefreshRoomUser = false;
			refreshRoomUserFSM.SendEvent("RefreshRoomUser");
		}
		
		// On finish refreshing (on main thread), update quest
		if(coreFSM.ActiveStateName == "IDLE" && 
			clientSimulatedParticleFeedbackFSM.ActiveStateName == "IDLE" && 
			refreshFSM.ActiveStateName == "READY TO SWAP")
		{
			SetQuestObject(questClone);
			refreshFSM.SendEvent("Reset");
			coreFSM.SendEvent("RefreshRoomGUI");
		}

		if(coreFSM.ActiveStateName == "IDLE" && 
			clientSimulatedParticleFeedbackFSM.ActiveStateName == "IDLE" && 
			refreshRoomUserFSM.ActiveStateName == "READY TO SWAP")
		{
			SetRoomPlayerLastSeen(roomPlayersLastSeenClone);	
			refreshRoomUserFSM.SendEvent("Reset");
			coreFSM.SendEvent("RefreshRoomUserGUI");
		}
		
		if(needDisconnect)
		{
			disconnectFSM.SendEvent("Disconnected");
			needDisconnect = false;
		}	
		
		if(failVersion)
		{
			// The first frame shows the popup; once the player closes it, a later frame leaves the
			// scene.
			if(!showDisconnectionPopupAlready)
			{
				showDisconnectionPopupAlready = true;
				popupWrongVersion.ShowUp();
			}
			else if(!popupWrongVersion.gameObject.activeSelf)
			{
				gotoScene.Go();
			}
		}
		
		if(needToCommitReturnToRoomAction)
		{
			// The flag is cleared before the call, so the return action runs only once.
			needToCommitReturnToRoomAction = false;
			FinishRoomReturnAction();
		}


		if(isShowingDisclaimer && !popupDisclaimer.gameObject.activeSelf)
		{
			isShowingDisclaimer = false;
			// Acceptance is remembered, so Start skips the disclaimer on later launches.
			PlayerPrefs.SetInt("MP_ACCEPTED_ALPHA_DISCLAIMER", 1);
		}
		
		if(popupFeedback.submit)
		{
			string feedback = popupFeedback.input.text;
			SubmitFeedback(feedback);
			// The panel is reset right after reading so a single submit is handled once; only
			// non-empty feedback gets a confirmation popup.
			popupFeedback.Reset();
			if(!string.IsNullOrEmpty(feedback))
			{
				popup.text.text = QuestLocaliser.GetLocaliseMessage(LOCALISE_MESSAGE_TYPE.FEEDBACK_SUBMITTED);
				popup.ShowUp();
			}
		}
		
		if(pnlEnterProfileName.submit)
		{
			SetLocalNickname(pnlEnterProfileName.input.text);
			pnlEnterProfileName.Reset();
		}
	}
}
