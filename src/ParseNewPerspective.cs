/*
 * A Unity component that owns the LoginMachine and carries Parse task results from background
 * continuations to the main thread. Continuations call QueueEvent under a lock. Update takes at
 * most one event per frame and hands it first to the LoginMachine, then sends a matching event
 * name to the login PlayMaker FSM. AutoLogin starts both the machine and the FSM.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Parse;


public class ParseNewPerspective : MonoBehaviour {

    [HideInInspector]
    public string DEFAULT_LOGIN_USERNAME;
    [HideInInspector]
    public string DEFAULT_LOGIN_PASSWORD;

    int globalObj = 0;

    public PlayMakerFSM loginFSM;
    public PlayMakerFSM enterRoomFSM;

    /// <summary>
    /// Shared between continuation threads and the main thread, so every access is inside lock
    /// (eventQueue).
    /// </summary>
    Queue<ParseDoneEvent> eventQueue;
    LoginMachine loginMachine;

    /// <summary>
    /// Holds the most recent event passed to OnParseDone; it is set before the machine and the FSM
    /// see that event.
    /// </summary>
    public ParseDoneEvent evt = null;

    public void OnLoginSuccessful() {
        Debug.Log("Login successful! " + ParseUser.CurrentUser.Username);
        txtLog.text = "Login successful! " + ParseUser.CurrentUser.Username;
    }

    public void SetDebugText(string text) {
        txtLog.text = text;
    }

    public void OnLoginFailure() {
        Debug.Log("Login failure!");
        txtLog.text = "Login failure! ";
    }

    public UnityEngine.UI.Text txtLog;

    public void QueueEvent(ParseDoneEvent e)
    {
        lock (eventQueue)
        {
            eventQueue.Enqueue(e);
        }
    }

	void OnParseDone (ParseDoneEvent e) {
        evt = e;
        // The machine advances before the FSM event is sent, so by the time the FSM reacts, the
        // next Parse call has already been started.
        loginMachine.OnEvent(e);
        switch (e.eventID)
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
            default:
                break;
        }
	}


    public void AutoLogin()
    {
        loginMachine.Start();
        loginFSM.SendEvent("Start");
    }

   

    void Awake()
    {
        DEFAULT_LOGIN_USERNAME = SystemInfo.deviceUniqueIdentifier;
        DEFAULT_LOGIN_PASSWORD = SystemInfo.deviceUniqueIdentifier;


        eventQueue = new Queue<ParseDoneEvent>();
        loginMachine = new LoginMachine(this);

    }
	
	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
        lock (eventQueue)
        {
            // Only one event is handled per frame, and the handlers run while the lock is held, so
            // QueueEvent calls from other threads wait until they return.
            if (eventQueue.Count > 0)
                OnParseDone(eventQueue.Dequeue());
        }
        // Advances the login timeout check every frame.
        loginMachine.Update();


    }

}
